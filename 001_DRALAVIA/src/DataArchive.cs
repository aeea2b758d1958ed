using System.IO;

/// <summary>
/// Binary archive with one Serialize call per field. An archive made with new DataArchive() writes
/// the values it gets; one made from bytes reads them back into the referenced fields, in the same
/// order. Arrays are stored as their length followed by the elements.
/// </summary>
public class DataArchive
{
	#region Fields
	private MemoryStream m_Stream;
	private BinaryReader m_Reader;
	private BinaryWriter m_Writer;
	#endregion

	public bool IsLoading { get { return m_Reader != null; } }

	public DataArchive()
	{
		m_Stream = new MemoryStream();
		m_Writer = new BinaryWriter(m_Stream);
	}

	public DataArchive(byte[] Data)
	{
		m_Stream = new MemoryStream(Data);
		m_Reader = new BinaryReader(m_Stream);
	}

	public void Serialize(ref bool Value)
	{
		if(IsLoading)
			Value = m_Reader.ReadBoolean();
		else
			m_Writer.Write(Value);
	}

	public void Serialize(ref byte Value)
	{
		if(IsLoading)
			Value = m_Reader.ReadByte();
		else
			m_Writer.Write(Value);
	}

	public void Serialize(ref int Value)
	{
		if(IsLoading)
			Value = m_Reader.ReadInt32();
		else
			m_Writer.Write(Value);
	}

	public void Serialize(ref float Value)
	{
		if(IsLoading)
			Value = m_Reader.ReadSingle();
		else
			m_Writer.Write(Value);
	}

	public void Serialize(ref string Value)
	{
		if(IsLoading)
			Value = m_Reader.ReadString();
		else
			m_Writer.Write(Value);
	}

	public void Serialize(ref bool[] Value)
	{
		int Length = SerializeLength(ref Value);
		for(int i = 0; i < Length; i++)
			Serialize(ref Value[i]);
	}

	public void Serialize(ref byte[] Value)
	{
		int Length = SerializeLength(ref Value);
		for(int i = 0; i < Length; i++)
			Serialize(ref Value[i]);
	}

	/// <summary>
	/// Reading creates a new element for every stored one and lets it read itself.
	/// </summary>
	public void Serialize<T>(ref T[] Value) where T : IArchivable, new()
	{
		int Length = SerializeLength(ref Value);
		for(int i = 0; i < Length; i++)
		{
			if(IsLoading)
				Value[i] = new T();
			Value[i].Serialize(this);
		}
	}

	/// <summary>
	/// Writes the array length, or reads it and replaces the array with one of the stored length.
	/// </summary>
	private int SerializeLength<T>(ref T[] Value)
	{
		int Length = IsLoading ? 0 : Value.Length;
		Serialize(ref Length);
		if(IsLoading)
			Value = new T[Length];
		return Length;
	}

	public byte[] GetAllData()
	{
		if(m_Writer != null)
			m_Writer.Flush();
		return m_Stream.ToArray();
	}
}
