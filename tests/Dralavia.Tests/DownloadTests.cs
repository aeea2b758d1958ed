/*
 * Runs the HD download component end to end against a local HTTP listener, under a temp data
 * folder that each test instance builds anew. The constructor creates the folder and a bundled
 * level file beside it, points the engine at the folder, and loads the server with the file list
 * and bzip2-packed payloads. It also forces a build id. Each test adds the download object and
 * steps frames in RunDownload until that object destroys itself. It then checks the files on disk,
 * the hdon marker, the server's request log and, when a display was added, the status texts
 * recorded along the way. Dispose closes the server before removing the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DRALAVIA;
using SharpCompress.Compressors;
using SharpCompress.Compressors.BZip2;
using UnityEngine;
using Xunit;

/// <summary>The HD download from a server on this machine, and its progress text.</summary>
public class DownloadTests : GameTest, IDisposable
{
    /// <summary>
    /// Nine bytes, the size FileList gives tex/hd1.bytes.
    /// </summary>
    static readonly byte[] Hd1 = Encoding.ASCII.GetBytes("123456789");
    /// <summary>
    /// 23 characters repeated 100 times make 2300 bytes, the size FileList gives tex/hd2.bytes.
    /// </summary>
    static readonly byte[] Hd2 = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("HD textures, part two. ", 100)));
    // name~size~CRC-32 of each file, the checksums worked out beforehand with zlib.
    const string FileList = "tex/hd1.bytes~9~3421780262|tex/hd2.bytes~2300~3543166475|tex/big.bytes~8000000~1742831268|../outside.bytes~2~0";

    /// <summary>
    /// Its constructor already listens on a free loopback port before any test body runs.
    /// </summary>
    readonly HdServer m_Server = new HdServer();
    /// <summary>
    /// One folder per process id under the temp path; the constructor deletes anything left there
    /// before building it again.
    /// </summary>
    readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "DralaviaDownloadTests", Environment.ProcessId.ToString());
    /// <summary>
    /// Status texts seen by RunDownload: one entry per change, plus the final text.
    /// </summary>
    readonly List<string> m_Shown = new List<string>();

    /// <summary>
    /// Ends in a slash, so relative paths such as "tex/hd1.bytes" are appended straight to it.
    /// </summary>
    string Data { get { return m_DataPath + "/Data/"; } }

    public DownloadTests()
    {
        if (Directory.Exists(m_DataPath)) Directory.Delete(m_DataPath, true);
        Directory.CreateDirectory(Data);
        // The bundled file sits beside Data, not in it. The first test expects a copy inside Data
        // afterwards, and the failed-copy test blocks that copy with a folder of the same name.
        File.WriteAllText(m_DataPath + "/level0.assets", "bundled");
        StandInEngine.SetDataPath(m_DataPath);
        StandInEngine.SetFrameStep(0.1f);
        m_Server.List = FileList;
        // Only the two HD files have packed bodies, so a request for big.bytes or ../outside.bytes
        // would get a 404. The first test expects neither to be requested.
        m_Server.Packed["tex/hd1.bytes"] = BZip2(Hd1);
        m_Server.Packed["tex/hd2.bytes"] = BZip2(Hd2);
        // Requests carry this as "&buildid=7_1". The first test cuts each logged request after
        // that 12-character text.
        DownloadManager.ForcedDownload = "7_1";
    }

    void IDisposable.Dispose()
    {
        // Closing the listener makes Serve's pending GetContextAsync throw, which ends its loop;
        // the folder goes next, then the base teardown.
        m_Server.Dispose();
        Directory.Delete(m_DataPath, true);
        // Binds to the accessible Dispose of this class or its base, not to this explicit
        // interface method, so it does not recurse.
        Dispose();
    }

    static byte[] BZip2(byte[] data)
    {
        MemoryStream packed = new MemoryStream();
        using (BZip2Stream bz = new BZip2Stream(packed, CompressionMode.Compress, false)) bz.Write(data, 0, data.Length);
        // Read after the using block, so the compressor has written its last block;
        // MemoryStream.ToArray still works on a closed stream.
        return packed.ToArray();
    }

    /// <summary>The download object as a scene holds it, pointed at the test's server.</summary>
    DownloadManager AddDownloadManager()
    {
        DownloadManager manager = new GameObject("DownloadManager").AddComponent<DownloadManager>();
        // Host, port and /cc_data path, with no scheme.
        manager.serveraddress = m_Server.Address;
        return manager;
    }

    /// <summary>The status text as a scene holds it: a GUI text with the display beside it.</summary>
    CGuiTextComponent AddDisplay()
    {
        // With German selected, the tests expect every localised status text to start with "[ger]
        // ".
        StandInEngine.SetSystemLanguage(SystemLanguage.German);
        CDralaviaMasterManager.Instance.AddManager<CLanguageManager>("LanguageManager");
        CLanguageManager.Instance.Init();
        GameObject status = new GameObject("HdStatus", typeof(CGuiTextComponent));
        status.AddComponent<DownloadManagerDisplay>();
        return status.GetComponent<CGuiTextComponent>();
    }

    /// <summary>Runs frames, each a few real milliseconds long, until the download object is gone; keeps each new status text.</summary>
    void RunDownload(DownloadManager manager, CGuiTextComponent status = null)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // A destroyed Unity object compares as false, so the loop ends once the download object
        // removes itself; 60 seconds caps a run that never finishes.
        while (manager && watch.Elapsed.TotalSeconds < 60)
        {
            StandInEngine.Step();
            // A text is kept only when it differs from the last kept one, so m_Shown holds the
            // sequence of changes.
            if (status != null && (m_Shown.Count == 0 || m_Shown[m_Shown.Count - 1] != status.Text)) m_Shown.Add(status.Text);
            // Real milliseconds let the server thread and the download's background work progress
            // between frames.
            Thread.Sleep(5);
        }
        Assert.False(manager, "the download did not finish within 60 s");
        // One more frame lets the display show the final state. That text is added even when it
        // repeats, so m_Shown.Last() is the final text.
        StandInEngine.Step();
        if (status != null) m_Shown.Add(status.Text);
    }

    // HD download

    [Fact]
    public void ForcedDownloadFetchesMissingAndWrongFilesUnpacksThemAndWritesTheMarker()
    {
        Directory.CreateDirectory(Data + "tex");
        // Same size as listed but wrong content, so this file must be fetched again. big.bytes
        // below has its listed size, and the test expects no request for it.
        File.WriteAllText(Data + "tex/hd1.bytes", "987654321");
        File.WriteAllBytes(Data + "tex/big.bytes", new byte[8000000]);

        RunDownload(AddDownloadManager());

        Assert.Equal(Hd1, File.ReadAllBytes(Data + "tex/hd1.bytes"));
        Assert.Equal(Hd2, File.ReadAllBytes(Data + "tex/hd2.bytes"));
        Assert.Equal(FileList, File.ReadAllText(Data + "hdon"));
        Assert.True(DownloadManager.HDDownloadFinished);
        Assert.Equal("bundled", File.ReadAllText(Data + "level0.assets"));
        // No nested Data folder may appear inside Data.
        Assert.False(Directory.Exists(Data + "Data"));
        Assert.False(File.Exists(m_DataPath + "/outside.bytes"));
        // Three requests: the list (nothing after the build id), then the two HD files in list
        // order.
        Assert.Equal(new[] { "", "&file=tex/hd1.bytes", "&file=tex/hd2.bytes" }, m_Server.Requests.Select(r => r.Substring(r.IndexOf("&buildid=7_1") + 12)));
        Assert.Null(DownloadManager.instance);
        // The ../ entry is refused with exactly one logged error, and nothing is written outside
        // the data folder.
        Assert.Contains("../outside.bytes is not inside the data folder", Assert.Single(StandInEngine.Errors));
    }

    [Fact]
    public void AFailedCopyOfTheBundleIntoTheCacheWritesNoMarkerAndLeavesTheDownloadUnfinished()
    {
        // A one-file list keeps the run short. The folder named like the bundle makes copying it
        // into Data fail.
        m_Server.List = "tex/hd1.bytes~9~3421780262";
        Directory.CreateDirectory(Data + "level0.assets");

        RunDownload(AddDownloadManager());

        Assert.Contains(StandInEngine.Errors, e => e.Contains("FileCopy Error"));
        Assert.False(File.Exists(Data + "hdon"));
        Assert.False(DownloadManager.HDDownloadFinished);
    }

    /// <summary>
    /// First case: every request fails, giving five list requests. Second case: hd1 is not served
    /// and gets a 404. Third case: hd1 is served as bytes that are not bzip2. The last two both
    /// make one list request plus five tries of hd1, six in all.
    /// </summary>
    [Theory]
    [InlineData(true, null, 5, "404 Not Found")]
    [InlineData(false, null, 6, "404 Not Found")]
    [InlineData(false, "not bzip2", 6, "Unpacking error: ERROR")]
    public void AFailedRequestOrUnpackCountsAsAnErrorAndTheFifthEndsTheDownload(bool failList, string packed, int requests, string error)
    {
        m_Server.Fail = failList;
        // null makes the server answer 404 for that file; any other value is sent as its packed
        // body.
        m_Server.Packed["tex/hd1.bytes"] = packed == null ? null : Encoding.ASCII.GetBytes(packed);
        CGuiTextComponent status = AddDisplay();

        RunDownload(AddDownloadManager(), status);

        Assert.Equal(requests, m_Server.Requests.Count);
        Assert.False(File.Exists(Data + "hdon"));
        Assert.False(DownloadManager.HDDownloadFinished);
        Assert.Contains("[ger] Download failed: " + error, m_Shown);
    }

    [Fact]
    public void AnExistingMarkerTurnsHDModeOnWhichKeepsFilesOfTheWrongSizeAndWritesNoNewMarker()
    {
        // A marker holding the full list already exists, and hd1.bytes is five bytes where the
        // list says nine.
        File.WriteAllText(Data + "hdon", FileList);
        Directory.CreateDirectory(Data + "tex");
        File.WriteAllText(Data + "tex/hd1.bytes", "12345");
        m_Server.List = "tex/hd1.bytes~9~3421780262";
        CGuiTextComponent status = AddDisplay();

        RunDownload(AddDownloadManager(), status);

        Assert.True(DownloadManager.HDModeIsOn);
        // The short file is kept, only the list is requested, and the test expects no marker left
        // and no finished download afterwards.
        Assert.Equal("12345", File.ReadAllText(Data + "tex/hd1.bytes"));
        Assert.False(File.Exists(Data + "hdon"));
        Assert.False(DownloadManager.HDDownloadFinished);
        Assert.Single(m_Server.Requests);
        Assert.Equal("[ger] HD mode on, download not finished.", m_Shown.Last());
    }

    // Progress text

    [Fact]
    public void DisplayShowsTheLocalisedStatusOfEachState()
    {
        m_Server.List = "tex/hd1.bytes~9~3421780262";
        CGuiTextComponent status = AddDisplay();

        RunDownload(AddDownloadManager(), status);

        string[] expected =
        {
            "[ger] Starting download...", "[ger] Checking files...", "[ger] Checking files ", "[ger] Downloading file 1 of 1: ",
            "[ger] Unpacking file 1 of 1: ", "[ger] Download complete.", "...", "[ger] HD content ready."
        };
        // A subsequence check: each expected prefix must match a shown text, in order, with other
        // texts allowed in between. The "..." entry matches a text starting with three dots.
        int at = 0;
        foreach (string shown in m_Shown)
            if (at < expected.Length && shown.StartsWith(expected[at], StringComparison.Ordinal)) at++;
        Assert.True(at == expected.Length, "shown: " + string.Join(" / ", m_Shown));
        // The unpacking text must reach 100% at some frame.
        Assert.Contains("[ger] Unpacking file 1 of 1: 100%", m_Shown);
    }
}

/// <summary>The HD file server on 127.0.0.1: download.php answers the file list, or with file= that file bzip2-packed.</summary>
sealed class HdServer : IDisposable
{
    readonly HttpListener m_Listener = new HttpListener();
    readonly List<string> m_Requests = new List<string>();
    public readonly Dictionary<string, byte[]> Packed = new Dictionary<string, byte[]>();
    public readonly string Address;
    public string List = string.Empty;
    public bool Fail;

    public HdServer()
    {
        // Port 0 lets the system pick a free port, which is freed again for the HttpListener
        // prefix.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Address = "127.0.0.1:" + port + "/cc_data";
        m_Listener.Prefixes.Add("http://" + Address + "/");
        m_Listener.Start();
        // Serve runs on a pool thread for the server's lifetime.
        Task.Run(Serve);
    }

    /// <summary>
    /// A copy taken under the lock, because Serve appends from another thread.
    /// </summary>
    public List<string> Requests { get { lock (m_Requests) return m_Requests.ToList(); } }

    async Task Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            // After Dispose closes the listener this throws, which ends the loop.
            try { context = await m_Listener.GetContextAsync(); }
            catch (Exception) { return; }
            lock (m_Requests) m_Requests.Add(context.Request.Url.PathAndQuery);
            string file = context.Request.QueryString["file"];
            // Without file= the body is the list; with it, the packed bytes, or null when that
            // name has no entry.
            byte[] body = file == null ? Encoding.ASCII.GetBytes(List) : Packed.GetValueOrDefault(file);
            // Fail, a missing body, or any path other than /cc_data/download.php gives a 404 with
            // an empty body.
            if (Fail || body == null || context.Request.Url.AbsolutePath != "/cc_data/download.php") context.Response.StatusCode = 404;
            else context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }

    public void Dispose() { m_Listener.Close(); }
}
