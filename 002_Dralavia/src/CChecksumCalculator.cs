/// <summary>
/// CRC-32 (IEEE) of a byte block, as DownloadManager compares it with the checksum a download needs.
/// </summary>
public class CChecksumCalculator
{
    private static CChecksumCalculator s_Instance = null;

    private readonly uint[] m_Table = new uint[256];

    public static CChecksumCalculator Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CChecksumCalculator();
            }
            return s_Instance;
        }
    }

    private CChecksumCalculator()
    {
        for (uint i = 0; i < 256; ++i)
        {
            uint crc = i;
            for (int bit = 0; bit < 8; ++bit)
            {
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            m_Table[i] = crc;
        }
    }

    /// <summary>
    /// The 4 checksum bytes, low byte first when _bLittleEndian is set (as BitConverter gives a uint
    /// on this machine), else high byte first.
    /// </summary>
    public byte[] ComputeChecksumBytes(byte[] _Data, bool _bLittleEndian)
    {
        uint crc = 0xFFFFFFFFu;
        foreach (byte b in _Data)
        {
            crc = m_Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
        }
        crc ^= 0xFFFFFFFFu;

        byte[] bytes = System.BitConverter.GetBytes(crc);
        if (_bLittleEndian != System.BitConverter.IsLittleEndian)
        {
            System.Array.Reverse(bytes);
        }
        return bytes;
    }
}
