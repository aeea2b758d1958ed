/*
 * Brings locally stored data files up to date with a per-build file list served over HTTP. It runs
 * as a one-per-scene state machine driven from Update. The list is checked on a background thread,
 * and the missing or mismatched files are queued in two parallel lists. Each queued file is
 * downloaded with WWW, then bzip2-decompressed to disk on another background thread. Outside the
 * editor, every file bundled under the application data path is also copied into the same folder.
 * The threads and Update share m_Mutex, the two file lists, ThreadAnswer and the progress objects.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;
using System.Threading;
using SharpCompress.Compressor.BZip2;

[Obfuscation(Exclude = true)]
public class DownloadManager : MonoBehaviour
{
	/// <summary>
	/// Creates the target's parent directory first. Outside the editor it copies the file with
	/// File.Copy, which throws if the target already exists; the caller checks for that and catches
	/// failures.
	/// </summary>
	private void createSymlinkIntern(string pathFrom, string pathTo)
	{
	    createDir(pathTo);
		
        if (!Application.isEditor)
        {
            File.Copy(pathFrom, pathTo);
        }
	}
	
	private void setDontBackupFileIntern(string filePath)
	{
	}
	
	
	
	/// <summary>
	/// Entries are appended in pairs, so index i of m_Filelist and m_Sizelist always describe the
	/// same file. CheckFiles calls this while holding m_Mutex.
	/// </summary>
	private void addToList(string file, long size)
	{
		m_Filelist.Add(file);
        m_Sizelist.Add(size);
	}
	
	/// <summary>
	/// Removes index 0 of both lists, which is the file DownloadInit just fetched. The next
	/// DownloadInit then requests the following entry, so the queue is processed first in, first
	/// out.
	/// </summary>
	private void removeLastFromList()
	{
        m_Mutex.WaitOne();
        m_Filelist.RemoveAt(0);
        m_Sizelist.RemoveAt(0);
        m_Mutex.ReleaseMutex();
	}
	
	/// <summary>
	/// Reads the whole file into memory and hashes it through CChecksumCalculator. The call to
	/// copyStream also moves m_UnpackProgress.Current while files are being checked.
	/// </summary>
	private bool testChecksum(string filepath, uint neededChecksum)
	{
		FileStream fileStream = File.OpenRead(filepath);
        MemoryStream memoryStream = new MemoryStream();
        byte[] buffer = new byte[4096];
        copyStream(fileStream, memoryStream, buffer);
        fileStream.Close();
        fileStream.Dispose();
        byte[] fileBytes = memoryStream.ToArray();
        memoryStream.Close();
        memoryStream.Dispose();

		byte[] fileHashBytes = CChecksumCalculator.Instance.ComputeChecksumBytes(fileBytes, true);
		WriteLog("File Checksum = [" + System.BitConverter.ToUInt32(fileHashBytes, 0) + "]; Need: [" + neededChecksum + "]");
        // The expected value is turned into bytes in machine byte order and compared byte by byte
        // with the computed bytes. A different length counts as a mismatch.
        byte[] neededHashBytes = System.BitConverter.GetBytes(neededChecksum);
		
		if (fileHashBytes.Length != neededHashBytes.Length)
			return false;
		for (int i = 0; i < fileHashBytes.Length; i++)
			if (fileHashBytes[i] != neededHashBytes[i])
				return false;
		return true;
	}
	
	/// <summary>
	/// With an empty path the server is asked for the file list of the current build rather than
	/// for a single file.
	/// </summary>
	private void startDownload()
	{
		startDownload("");
	}
	
	/// <summary>
	/// Any running request is disposed first, so only one WWW object exists at a time.
	/// </summary>
	private void startDownload(string path)
	{		
		if (null != m_WWWObject)
			killWWW();
		// Unity's integer Random.Range excludes its upper bound, so rnd is always 1000 to 9999.
		// path is appended raw, e.g. "&file=" plus a list entry.
		string urlToUse = "http://" + serveraddress + "/download.php?rnd="+UnityEngine.Random.Range(1000,10000) + "&buildid=" + m_ActBuildNumber + path;
		
		WriteLog("GetWWW: " + urlToUse);
		this.m_WWWObject = new WWW(urlToUse);
	}
	
	/// <summary>
	/// After five counted failures, makeError sends the machine to Finish and IsError turns true.
	/// </summary>
	private const int ERROR_RETRYS = 5;

	/// <summary>
	/// Seconds that Update pauses while an ErrorMessage is shown before it clears the message and
	/// resumes.
	/// </summary>
	private float STATUS_ERROR_TIME = 3.0f;
	
	private float m_ErrorStatusTimer = 0;
	
	public string serveraddress = "203.0.113.10/cc_data";
	
	/// <summary>
	/// Assigned in Start, cleared in Finish; Awake uses it to keep a single live manager.
	/// </summary>
	public static DownloadManager instance = null;
	public static string ForcedDownload = "";
	public static bool HDDownloadFinished = false;
	public static bool HDModeIsOn = false;
	public static string ErrorMessage = "";
	
	/// <summary>
	/// Update does nothing until this has counted down from one second of frame time.
	/// </summary>
	public float startTimer = 1.0f;
	private Thread m_UnpackThread = null;
	private Thread m_CheckThread = null;
	
	private WWW m_WWWObject = null;
	
	/// <summary>
	/// Shared with the check and unpack threads. CheckFiles holds it for its entire run, so
	/// Update's one-millisecond WaitOne only succeeds once checking has released it.
	/// </summary>
	private Mutex m_Mutex;
	
	/// <summary>
	/// Download queue of relative paths under m_Datapath; m_Sizelist holds the matching expected
	/// unpacked sizes.
	/// </summary>
	private List<string> m_Filelist = null;
    private List<long> m_Sizelist = null;
    /// <summary>
    /// Holds a current/total counter pair that a worker thread writes and the main thread reads.
    /// Every access goes through the object's own mutex.
    /// </summary>
    public class CProgress
    {
        private int m_Current = 0;
        private int m_Num = 0;
        private System.Threading.Mutex m_Mutex;

        public CProgress()
        {
            m_Mutex = new Mutex();
            Current = 0;
            Num = 0;
        }

        public void Reset()
        {
            m_Mutex.WaitOne();
            m_Current = 0;
            m_Num = 0;
            m_Mutex.ReleaseMutex();
        } 

        /// <summary>
        /// Current divided by Num: 3 of 4 gives 0.75. A Num of zero gives 0 instead of dividing by
        /// zero.
        /// </summary>
        public float Percentage
        {
            get
            {
                float val = 0.0f;
                m_Mutex.WaitOne();
                if (m_Num > 0)
                {
                    val = ((float)m_Current) / m_Num;
                }
                m_Mutex.ReleaseMutex();
                return val;
            }
        }

        public int Current
        {
            get
            {
                m_Mutex.WaitOne();
                int val = m_Current;
                m_Mutex.ReleaseMutex();
                return val;
            }
            set
            {
                m_Mutex.WaitOne();
                m_Current = value;
                m_Mutex.ReleaseMutex();
            }
        }

        public int Num
        {
            get
            {
                m_Mutex.WaitOne();
                int val = m_Num;
                m_Mutex.ReleaseMutex();
                return val;
            }
            set
            {
                m_Mutex.WaitOne();
                m_Num = value;
                m_Mutex.ReleaseMutex();
            }
        }
    }

	CProgress m_CheckProgress = new CProgress();
	CProgress m_UnpackProgress = new CProgress();
    public float m_Lastpercent = -1;
    /// <summary>
    /// Returns 0 if read before Awake has created the list.
    /// </summary>
    public int ListLength
    {
        get
        {
            if (null == m_Filelist)
			{
                return 0;
			}
            return m_Filelist.Count;
        }
    }
    AsyncOperation m_UnloadAssets = null;
	
	private int m_CountDownloaded = 0;
	public int DownloadedCount {
		get {
			return m_CountDownloaded;
		}
	}
	
	public float LastPercent {
		get {
			return m_Lastpercent;
		}
	}
	
	private String m_HdCacheText = "";
	
	private int m_ErrorCount = 0;
	
	/// <summary>
	/// True once m_ErrorCount reaches ERROR_RETRYS; successful steps reset the count to zero.
	/// </summary>
	public bool IsError {
		get {
			return m_ErrorCount >= ERROR_RETRYS;
		}
	}
	
	private string m_ActBuildNumber = "";
	
	public CProgress UnpackProgress {
		get {
			return m_UnpackProgress;
		}
	}
	
	public CProgress CheckProgress {
		get {
			return m_CheckProgress;
		}
	}

    private bool m_HdIsOn = false;

    /// <summary>
    /// Set only in HD mode. When set, CopiedAll skips writing "hdon". The next run then starts
    /// outside HD mode and re-downloads the mismatched files.
    /// </summary>
    private bool m_SomethingWentWrong = false; //checksum or filesize changed of a bundled file. not included in download!
	
	/// <summary>
	/// INVALID means no result yet. Unpack finishes with exactly one of the other three values.
	/// </summary>
	enum EThreadStatus {
		INVALID=0,
		DONE,
		SIZE_MISMATCH,
		ERROR
		
	}
	
	private EThreadStatus m_ThreadAnswer = EThreadStatus.INVALID;
	
	/// <summary>
	/// Each access locks m_Mutex. Mutex is reentrant for the owning thread, so callers that already
	/// hold it can use this property without blocking.
	/// </summary>
	private EThreadStatus ThreadAnswer {
		get {
			m_Mutex.WaitOne();
			EThreadStatus val = m_ThreadAnswer;
			m_Mutex.ReleaseMutex();
			return val;
		}
		set {
			m_Mutex.WaitOne();
			WriteLog("Change ThreadAnswer from ["+m_ThreadAnswer+"] to ["+value+"]");
			m_ThreadAnswer = value;
			m_Mutex.ReleaseMutex();
		}
	}
	
	
	
	private string m_Datapath = "";
	
	/// <summary>
	/// States run in declaration order for a normal pass. Errors send the machine back to Init or
	/// DownloadInit, and any state can end at Finish.
	/// </summary>
	public enum DownloadState {
		Init,
		CheckFiles,
		WaitForCheckFiles,
		DownloadInit,
		DownloadFile,
		WaitForUnpacking,
		DownloadedAll,
		CopiedAll,
		Finish
	}
	
	private DownloadState m_ActState = DownloadState.Init;
	
	public DownloadState ActState {
		get {
			return m_ActState;
		}
		set {
			WriteLog("Change State from ["+m_ActState+"] to ["+value+"]");
			m_ActState = value;
		}
	}
	
	public static bool CheckSpace(ulong neededSpace)
	{
        return true;
	}
	
	/// <summary>
	/// instance is assigned only in Start, so this check sees only managers whose Start has already
	/// run. A later duplicate destroys its own GameObject before any field is set up.
	/// </summary>
	public void Awake()
	{
		if (null != instance)
		{
			Destroy(gameObject);
			return;
		}
		m_Filelist = new List<string>();
        m_Sizelist = new List<long>();
		m_Mutex = new Mutex();
        m_Lastpercent = -1.0f;
		m_CountDownloaded = 0;
		m_ErrorCount = 0;
		m_ErrorStatusTimer = 0;
		m_Mutex.WaitOne();
		ThreadAnswer = EThreadStatus.INVALID;
		m_Mutex.ReleaseMutex();
		m_Datapath = "";
		m_HdCacheText = "";
        m_HdIsOn = false;
        m_SomethingWentWrong = false;
	}
	
	// Use this for initialization
	public void Start ()
	{
		// Keeps the manager alive across scene loads until the Finish state destroys it.
		instance = this;
		DontDestroyOnLoad(this);
		ActState = DownloadState.Init;
	}
	
	/// <summary>
	/// Returns two parts, a build id and a variant. A variant of "0" means there is nothing to
	/// download.
	/// </summary>
	public static string[] getDownloadVersion()
	{
		if (!String.IsNullOrEmpty(ForcedDownload))
		{
			// Splits around the separator before the last character. For example, "123_4" gives
			// "123" and "4", so the variant must be a single character.
			return new string[] { ForcedDownload.Substring(0, ForcedDownload.Length-2), ForcedDownload.Substring(ForcedDownload.Length-1)};
		}
        if (UnityEngine.Application.isEditor)
        {
                return new string[] { "0", "0" };
        }
		// BuildNumber must contain '_' for bits[1] to exist. Forcing it to "0" makes Init go
		// straight to Finish unless ForcedDownload is set.
		string[] bits = CDralaviaAppInfo.BuildNumber.Split('_');
        bits[1] = "0";
        return bits;
	}
	
	/// <summary>
	/// Drives one state transition per frame.
	/// </summary>
	public void Update ()
	{
		if (this.startTimer > 0)
		{
			this.startTimer -= Time.deltaTime;
			return;
		}
		// Error pause. A new ErrorMessage arms a three-second timer, and Update returns every
		// frame until the timer drops below zero, which clears the message. The following frame
		// resumes the current state. Finish bypasses the pause.
		if (ActState != DownloadState.Finish)
		{
			if (m_ErrorStatusTimer > 0)
			{
				m_ErrorStatusTimer -= Time.deltaTime;
				if (m_ErrorStatusTimer < 0)
				{
					ErrorMessage = "";
				}
				return;
			}
			if (!String.IsNullOrEmpty(ErrorMessage))
			{
				m_ErrorStatusTimer = STATUS_ERROR_TIME;
				return;
			}
		}
		
		switch (ActState) {
				
		// The editor stores data under persistentDataPath, while builds store it under "Data/"
		// inside dataPath.
		case DownloadState.Init:
			ActState = DownloadState.CheckFiles;
            if (Application.isEditor)
			{
				m_Datapath = UnityEngine.Application.persistentDataPath + "/Data/";
			}
			else
			{
				m_Datapath = UnityEngine.Application.dataPath + "/Data/";
			}
			if (!Directory.Exists(m_Datapath))
			{
				createDir(m_Datapath);
			}
			// The marker is consumed at startup. Its presence turns on HD mode, in which
			// mismatched files are only reported and not re-downloaded.
			if (File.Exists(m_Datapath+"hdon"))
			{
                m_HdIsOn = true;
                HDModeIsOn = true;
                File.Delete(m_Datapath + "hdon");
			}
			string[] dlVersion=getDownloadVersion();
			m_ActBuildNumber = dlVersion[0] + "_" + dlVersion[1];
			WriteLog("Check HD-files for BuildNumber '"+m_ActBuildNumber+"' at "+ serveraddress);
			if (dlVersion[1] == "0")
			{
				ActState = DownloadState.Finish;
                return;
			}
			startDownload();
			break;
				
		// A request error restarts from Init, which requests the file list again. A missing
		// request counts as an error and goes to DownloadInit.
		case DownloadState.CheckFiles:
			if (null == m_WWWObject)
			{
				makeError(DownloadState.DownloadInit);
				break;
			}
			if (!String.IsNullOrEmpty(m_WWWObject.error))
			{
				makeError(DownloadState.Init);
				break;
			}
            if (m_WWWObject.isDone)
			{
                if (null == m_UnloadAssets || m_UnloadAssets.isDone)
                {
                    m_UnloadAssets = Resources.UnloadUnusedAssets();
                }
                // An empty response means the build has no files and ends the run. Otherwise the
                // raw text is kept for the "hdon" marker and split on '|' into entries of the form
                // path~size~checksum.
                if (m_WWWObject.bytes.Length > 0)
                {
                    m_HdCacheText = ByteArrayToString(m_WWWObject.bytes);
                    string[] whole = ByteArrayToString(m_WWWObject.bytes).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    WriteLog("Starting CRC-Check thread");
                    ErrorMessage = "";
                    m_ErrorCount = 0;
                    m_CheckProgress.Num = whole.Length;
                    m_CheckProgress.Current = 0;
                    ParameterizedThreadStart ts = new ParameterizedThreadStart(CheckFiles);
                    // Any previous check thread is aborted so that only one thread fills the
                    // lists.
                    if (null != m_CheckThread && m_CheckThread.IsAlive)
                    {
                        m_CheckThread.Abort();
                    }
                    m_CheckThread = new Thread(ts);
                    m_CheckThread.Start(whole);
                    ActState = DownloadState.WaitForCheckFiles;
                    WriteLog("CRC-Check thread started");
                }
                else
                {
                    WriteLog("No textures for buildnumber " + m_ActBuildNumber + " found");
                    ActState = DownloadState.Finish;
                }
			}
			
			break;
		case DownloadState.WaitForCheckFiles:
			// The thread must be finished, and m_Mutex must be obtainable within one millisecond;
			// otherwise the state is polled again next frame.
			if ((null == m_CheckThread || !m_CheckThread.IsAlive) && m_Mutex.WaitOne(1))
			{
				WriteLog("CRC-Check done");
				WriteLog("Need to download "+m_Filelist.Count+" files");
				ActState = DownloadState.DownloadInit;
				if (null != m_CheckThread && m_CheckThread.IsAlive)
				{
					m_CheckThread.Join();
				}
				m_CheckThread = null;
				m_Mutex.ReleaseMutex();
                // Adds up the expected sizes of all queued files for the free-space check.
                long neededspace = 0;
                for (int j = 0; j < m_Sizelist.Count; j++)
                {
                    neededspace += m_Sizelist[j];
                }
                if (!CheckSpace((ulong)neededspace))
                {
                    ErrorMessage = CDralaviaLocaManager.GetInstance().Get( 1001496 );
                    ActState = DownloadState.Finish;
                }
			}
			break;
		// Always fetches the head of the queue, so a failed file is retried until it succeeds or
		// the retry limit is hit.
		case DownloadState.DownloadInit:
			ErrorMessage = "";
            if (null == m_UnloadAssets || m_UnloadAssets.isDone)
            {
                m_UnloadAssets = Resources.UnloadUnusedAssets();
            }
			if (m_Filelist.Count == 0)
			{
				ActState = DownloadState.DownloadedAll;
				break;
			}
			ActState = DownloadState.DownloadFile;
			startDownload("&file="+m_Filelist[0]);
			break;
		// While the download is running, progress goes to m_Lastpercent. When it completes, the
		// bytes are handed to the Unpack thread.
		case DownloadState.DownloadFile:
			if (null == m_WWWObject)
			{
				makeError(DownloadState.DownloadInit);
				break;
			}
			if (!String.IsNullOrEmpty(m_WWWObject.error))
			{
				makeError(DownloadState.DownloadInit);
				break;
			}
			if (m_WWWObject.isDone)
			{
				WriteLog("Download at 100% ("+m_WWWObject.size + " | " + m_Filelist[0] + ")");
				// An empty body counts as a failed attempt, and the same file is retried.
				if (m_WWWObject.size == 0) {
					ErrorMessage = "File '"+m_Filelist[0]+"' from server was empty";
					WriteLogError(ErrorMessage);
					makeError(DownloadState.DownloadInit);
					break;
				}
				WriteLog("Starting unpack thread");
				m_UnpackProgress.Current = 0;
				if (null != m_UnpackThread && m_UnpackThread.IsAlive)
				{
					m_UnpackThread.Abort();
				}
				// Clears any stale result so that WaitForUnpacking reads only this run's answer.
				m_Mutex.WaitOne();
				ThreadAnswer = EThreadStatus.INVALID;
				m_Mutex.ReleaseMutex();
				ParameterizedThreadStart ts = new ParameterizedThreadStart(Unpack);
				m_UnpackThread = new Thread(ts);
				m_UnpackThread.Start(m_WWWObject.bytes);
				ActState = DownloadState.WaitForUnpacking;
				WriteLog("Unpack thread started");
			}
			else
			{
				m_Lastpercent = m_WWWObject.progress;
			}
			break;
		// Any answer other than DONE is logged and counted, and the file stays at the head of the
		// queue to be fetched again. DONE resets error state and dequeues the file.
		case DownloadState.WaitForUnpacking:
			if (null == m_UnpackThread || !m_UnpackThread.IsAlive)
			{
				if (m_Mutex.WaitOne(1))
				{
					if (ThreadAnswer != EThreadStatus.DONE)
					{
						ErrorMessage = "Unpacking error: "+ThreadAnswer;
						ThreadAnswer = EThreadStatus.INVALID;
						WriteLogError(ErrorMessage);
						makeError(DownloadState.DownloadInit);
						m_Mutex.ReleaseMutex();
						break;
					}
					ThreadAnswer = EThreadStatus.INVALID;
					m_Mutex.ReleaseMutex();
					ActState = DownloadState.DownloadInit;
					killWWW();
					ErrorMessage = "";
					m_ErrorCount = 0;
					m_Lastpercent = -1;
					m_CountDownloaded++;
					//only set Done if everything is OK
					setDontBackupFileIntern(m_Datapath + m_Filelist[0]);
					// Dequeued only after a confirmed DONE, so m_Filelist[0] above still names the
					// file just unpacked.
					removeLastFromList();
				}
			}
			break;
		// Mirrors every file under dataPath into m_Datapath at the same relative path. For
		// example, dataPath + "/a/b.x" becomes m_Datapath + "a/b.x".
		case DownloadState.DownloadedAll:
			// first copy native bundle
            if (!Application.isEditor)
			{
				string[] allFilesInBundle = Directory.GetFiles(Application.dataPath, "*.*", SearchOption.AllDirectories);
				for (int i=0; i<allFilesInBundle.Length; i++)
				{
					// Backslashes are normalised so the prefix comparison and the "/"-based
					// createDir work on Windows paths.
					allFilesInBundle[i] = allFilesInBundle[i].Replace('\\', '/');
					string cachePath = this.m_Datapath + allFilesInBundle[i].Substring(Application.dataPath.Length+1).Replace('\\', '/');
					// Files that already exist are left alone. Files already inside m_Datapath,
					// which lies within dataPath, are skipped so the folder is not copied into
					// itself. One failed copy ends the run without writing "hdon".
					if (!File.Exists(cachePath) && !allFilesInBundle[i].StartsWith(m_Datapath))
					{
						try
						{
							this.createSymlinkIntern(allFilesInBundle[i], cachePath);
							setDontBackupFileIntern(cachePath);
						}
						catch (Exception e2)
						{
							WriteLogError("FileCopy Error: "+e2.Message);
							ActState = DownloadState.Finish;
							return;
						}
					}
				}
			}
			ActState = DownloadState.CopiedAll;
			break;
		case DownloadState.CopiedAll:
			// write hdcache file
			if (!m_SomethingWentWrong)
			{
				// The marker holds the server list text. Its existence at the next startup
				// switches that run into HD mode.
				using (StreamWriter sw = File.CreateText(m_Datapath + "hdon"))
				{
					sw.Write(m_HdCacheText);
					sw.Close();
				}
				HDDownloadFinished = true;
				WriteLog("Finished with downloading");
			}
			else
			{
				WriteLog("Finished with downloading; but there was a checksum or filesize error");
			}
			ActState = DownloadState.Finish;
			break;
		// Clears the static handle so another manager can become active, then removes this one.
		case DownloadState.Finish:
			instance = null;
			Destroy(this.gameObject);
			break;
		}
	}
    /// <summary>
    /// Runs on a worker thread and holds m_Mutex for the whole pass. Entries that escape the data
    /// folder are skipped. Missing files are queued. With a size above 0, a size mismatch queues
    /// the file; otherwise, a checksum above 0 that differs also queues it.
    /// </summary>
    public void CheckFiles(object param)
    {
        m_Mutex.WaitOne();
        string[] whole = param as string[];
        int j = 1;
        foreach (string file in whole)
        {
            m_CheckProgress.Current = j++;
            // For example, "a/b.dat~2048~77" splits into path, size and checksum; size and
            // checksum are optional.
            string[] bits = file.Split('~');
            // Resolving the path rejects entries such as "../x" that would land outside
            // m_Datapath.
            if (!isInsideDatapath(bits[0]))
            {
                WriteLogError(bits[0] + " is not inside the data folder ... skipped");
                continue;
            }
            if (!File.Exists(m_Datapath + bits[0]))
            {
                WriteLog(bits[0] + " does not exist ... add to download list");
                long size = 0;
                if (bits.Length > 1)
                {
                    size = System.Int64.Parse(bits[1]);
                }
                addToList(bits[0], size);
            }
            else if (bits.Length > 1 && System.Int64.Parse(bits[1]) > 0 && new FileInfo(m_Datapath + bits[0]).Length != System.Int64.Parse(bits[1]))
            {
                // A mismatched file is deleted before it is queued, so an interrupted run finds it
                // missing next time.
                if (!m_HdIsOn)
                {
                    WriteLog(bits[0] + " has not the correct size. Redownload it");
                    File.Delete(m_Datapath + bits[0]);
                    addToList(bits[0], System.Int64.Parse(bits[1]));
                }
                else
                {
                    m_SomethingWentWrong = true;
                    WriteLog(bits[0] + " has not the correct size. Ignoring in HDMode");
                }
            }
            else if (bits.Length > 2 && System.UInt32.Parse(bits[2]) > 0 && !testChecksum(m_Datapath + bits[0], System.UInt32.Parse(bits[2])))
            {
                if (!m_HdIsOn)
                {
                    WriteLog(bits[0] + " checksum failed. Redownload it");
                    File.Delete(m_Datapath + bits[0]);
                    addToList(bits[0], System.Int64.Parse(bits[1]));
                }
                else
                {
                    m_SomethingWentWrong = true;
                    WriteLog(bits[0] + " checksum failed. Ignoring in HDMode");
                }
            }
        }
        m_Mutex.ReleaseMutex();
    }
    /// <summary>
    /// Copies until Read returns 0. Inputs that are null, or a buffer shorter than 128 bytes, make
    /// it return without copying anything. m_UnpackProgress.Current tracks the running byte total.
    /// </summary>
    private void copyStream(Stream source, Stream destination, byte[] buffer)
    {
        if (null == source || null == destination || null == buffer || buffer.Length < 128)
        {
            return;
        }
        m_UnpackProgress.Current = 0;
        bool hasData = true;
        int sum = 0;
        while (hasData)
        {
            int read = source.Read(buffer, 0, buffer.Length);
            sum += read;
            if (read > 0)
            {
                destination.Write(buffer, 0, read);
            }
            else
            {
                hasData = false;
            }
            m_UnpackProgress.Current = sum;
        }
    }

    /// <summary>
    /// Runs on a worker thread and decompresses the downloaded bzip2 bytes into the file at the
    /// head of the queue. The outcome is reported only through ThreadAnswer.
    /// </summary>
    public void Unpack(object param)
    {
		bool error = false;
        DateTime dt = DateTime.Now;
		
		m_UnpackProgress.Current = 0;
        // Num is the expected unpacked size, so Percentage reaches 1.0 only when that many bytes
        // are written.
        m_UnpackProgress.Num = (int)m_Sizelist[0];
		
		byte[] packedData = param as byte[];
		CBZip2InputStream inputStream = null;
		FileStream outputStream = null;
		try
		{
			inputStream = new CBZip2InputStream(new MemoryStream(packedData), false, false);
			createDir(m_Datapath + m_Filelist[0]);
			outputStream = File.Create(m_Datapath + m_Filelist[0]);
			byte[] buffer = new byte[4096];
			copyStream(inputStream, outputStream, buffer);
			outputStream.Flush();
			// A written length that differs from the list size is reported as SIZE_MISMATCH, and
			// the file is retried.
			if (outputStream.Length == m_Sizelist[0])
			{
				ThreadAnswer = EThreadStatus.DONE;
			}
			else
			{
				ThreadAnswer = EThreadStatus.SIZE_MISMATCH;
			}
		}
		catch (Exception e)
		{
			ThreadAnswer = EThreadStatus.ERROR;
			WriteLogError("Unpackthread ERROR: " + e.ToString());
			error = true;
		}
		// Both streams are closed on success and on failure, so a retry can recreate the output
		// file.
		if (null != inputStream)
		{
			inputStream.Close();
			inputStream.Dispose();
			inputStream = null;
		}
		if (null != outputStream)
		{
			outputStream.Close();
			outputStream.Dispose();
			outputStream = null;
		}
		
        // A successful run is padded to at least about 2000 ms; for example, 500 ms of work is
        // followed by a 1500 ms sleep. A run that threw is not padded.
        int mseconds = (int)(DateTime.Now - dt).TotalMilliseconds;
		
        if (!error && mseconds < 2000)
        {
            Thread.Sleep(2000 - mseconds);
        }
        WriteLog("Unpacking Thread lasts " + mseconds + "ms (" + (int)(DateTime.Now - dt).TotalMilliseconds + "ms)");
    }
		
	/// <summary>
	/// Counts a failure, keeps any WWW error text for the pause shown by Update, and disposes the
	/// request. It then either jumps to Finish at the limit or resumes at repeatState.
	/// </summary>
	private void makeError(DownloadState repeatState)
	{
		m_Lastpercent = -1;
		m_ErrorCount++;
		if (null != m_WWWObject)
		{
			if (!String.IsNullOrEmpty(m_WWWObject.error))
			{
				ErrorMessage = m_WWWObject.error;
				WriteLogError("Downloader: "+ErrorMessage);
			}
			killWWW();
		}
		else
		{
			ErrorMessage = "WWW NullPointerException";
			WriteLogError(ErrorMessage);
		}
		if (m_ErrorCount >= ERROR_RETRYS)
		{
			WriteLogError("Download stopped because of too much errors");
			ActState = DownloadState.Finish;
			return;
		}
		ActState = repeatState;
	}
	
	/// <summary>
	/// Compares fully resolved paths ordinally. A path that cannot be resolved throws inside the
	/// try and is treated as outside.
	/// </summary>
	private bool isInsideDatapath(string file)
	{
		try
		{
			string basePath = Path.GetFullPath(m_Datapath);
			string fullPath = Path.GetFullPath(m_Datapath + file);
			return fullPath.StartsWith(basePath, StringComparison.Ordinal);
		}
		catch (Exception)
		{
			return false;
		}
	}
	
	private static void createDir(string path)
	{
		// Keeps everything before the last '/'. "Data/a/b.x" creates "Data/a", and a path ending
		// in '/' creates the path itself. The path must contain '/'.
		string dirpath = path.Substring(0, path.LastIndexOf("/"));
		if (!Directory.Exists(dirpath))
		{
			Directory.CreateDirectory(dirpath);
		}
	}
	
	/// <summary>
	/// Decodes as ASCII, so any byte above 127 becomes '?'.
	/// </summary>
	private string ByteArrayToString(byte[] arr)
	{
		System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
		return enc.GetString(arr);
	}
	
	/// <summary>
	/// Disposes the current request and clears the field, so the null checks in Update treat it as
	/// gone.
	/// </summary>
	private void killWWW()
	{
		if (null != m_WWWObject)
		{
			m_WWWObject.Dispose();
			m_WWWObject = null;
		}
	}
	
	/// <summary>
	/// Prefixes the class tag and routes the message to the HD log channel.
	/// </summary>
	private static void WriteLog(string text)
	{
		CDralaviaDebug.Log( "[DownloadManager] "+text , CDralaviaLogType.HD );
	}
	
	private static void WriteLogError(string text)
	{
		CDralaviaDebug.LogError( "[DownloadManager] "+text , CDralaviaLogType.HD );
	}
}
