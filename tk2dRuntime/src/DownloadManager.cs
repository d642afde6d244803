/*
 * Fetches a list of data files from a server, checks which are already on disk, and downloads,
 * decompresses and stores the rest. A state machine that Update advances one step per frame drives
 * all of it. Init picks the data folder and build id and requests the list; a check thread queues
 * missing or mismatched files in m_Filelist and m_Sizelist, and the head entry is fetched and
 * handed to an unpack thread. Worker threads report through ThreadAnswer and the CProgress objects
 * under mutexes. makeError retries failures up to five times before finishing, and a clean run
 * writes an "hdon" marker.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using SharpCompress.Compressor.BZip2;
using UnityEngine;



public class DownloadManager : MonoBehaviour
{
    /// <summary>
    /// Seconds an error message stays up; while this timer runs, Update does nothing else.
    /// </summary>
    private float STATUS_ERROR_TIME = 3.0f;
    /// <summary>
    /// Once makeError has counted this many failures, the machine goes to Finish and IsError turns
    /// true.
    /// </summary>
    const int ERROR_RETRYS = 5;
    float m_ErrorStatusTimer = 0;

    /// <summary>
    /// Assigned in Start and cleared at Finish; Awake uses it to destroy any later copy.
    /// </summary>
    public static DownloadManager instance;
    /// <summary>
    /// When set, this overrides the build id. getDownloadVersion takes all but the last two
    /// characters as the build and the last character as the flag, so "1234_1" gives "1234" and
    /// "1". The string needs at least two characters.
    /// </summary>
    public static string ForcedDownload = "";
    /// <summary>
    /// Set when CopiedAll writes the marker.
    /// </summary>
    public static bool HDDownloadFinished = false;
    /// <summary>
    /// True when Init found the "hdon" marker.
    /// </summary>
    public static bool HDModeIsOn = false;
    /// <summary>
    /// A non-empty value pauses Update for STATUS_ERROR_TIME before the pending state runs.
    /// </summary>
    public static string ErrorMessage = "";

    public string serveraddress = "203.0.113.10/cc_data";
    /// <summary>
    /// Seconds Update waits before the first state step.
    /// </summary>
    public float startTimer = 1.0f;

    /// <summary>
    /// Normal order is Init, CheckFiles, WaitForCheckFiles, then DownloadInit, DownloadFile and
    /// WaitForUnpacking once per file, then DownloadedAll, CopiedAll and Finish.
    /// </summary>
    public enum DownloadState
    {
        Init,
        CheckFiles,
        WaitForCheckFiles,
        DownloadInit,
        DownloadFile,
        WaitForUnpacking,
        DownloadedAll,
        CopiedAll,
        Finish
    };
    /// <summary>
    /// Num is the number of list entries, and Current is the entry the check thread has reached.
    /// </summary>
    CProgress m_CheckProgress = new CProgress();


    private Thread							m_UnpackThread = null;
    private Thread							m_CheckThread = null;
    private WWW							    m_WWWObject = null;
    /// <summary>
    /// Shared with the worker threads, and the check thread holds it for its whole run. Mutex
    /// ownership is reentrant, so code that already holds it can still use the ThreadAnswer
    /// property, which locks it again.
    /// </summary>
    private Mutex							m_Mutex;
    /// <summary>
    /// Paired by index with m_Sizelist. Entry 0 is the file being downloaded or unpacked, and
    /// removeFirstFromList drops both lists' entries together.
    /// </summary>
    private List<string>                    m_Filelist;
    private List<long>                      m_Sizelist;
    /// <summary>
    /// Kept so that a new Resources.UnloadUnusedAssets call starts only after the previous one is
    /// done.
    /// </summary>
    private AsyncOperation                  m_UnloadAssets = null;
    /// <summary>
    /// The raw list text, which is written into the "hdon" marker on success.
    /// </summary>
    private string                          m_HdCacheText = "";
    /// <summary>
    /// Holds "build_flag", sent as the buildid query value.
    /// </summary>
    private string                          m_ActBuildNumber = "";
    private string                          m_Datapath = "";
    /// <summary>
    /// Written by the unpack thread and read by WaitForUnpacking; INVALID means no result yet.
    /// </summary>
    private EThreadStatus                   m_ThreadAnswer = EThreadStatus.INVALID;

    /// <summary>
    /// -1 means no download is running; otherwise this holds the request progress from 0 to 1.
    /// </summary>
    public float                            m_Lastpercent = -1;
    private int                             m_CountDownloaded = 0;
    private int                             m_ErrorCount = 0;
    private bool                            m_HdIsOn = false;
    /// <summary>
    /// Set by the check thread when HD mode ignores a size or checksum mismatch; it stops the
    /// marker from being written.
    /// </summary>
    private bool                            m_SomethingWentWrong = false;
    private DownloadState                   m_ActState;
    /// <summary>
    /// Counts bytes: copyStream sets Current to the bytes copied so far, and Unpack sets Num to the
    /// expected size.
    /// </summary>
    private CProgress                       m_UnpackProgress = new CProgress();


    /// <summary>
    /// A counter pair read by the main thread and written by worker threads. Each access takes this
    /// object's own mutex, so Current and Num are each consistent on their own but are read
    /// separately.
    /// </summary>
    public class CProgress
    {
        private int m_Current = 0;
	    private int m_Num = 0;
	    private Mutex m_Mutex;

	    public CProgress()
	    {
		    m_Mutex = new Mutex();
		    Current = 0;
		    Num 	= 0;
	    }

        public void Reset()
	    {
		    m_Mutex.WaitOne();

		    m_Current 	= 0;
		    m_Num 		= 0;

		    m_Mutex.ReleaseMutex();
	    }

        public float Percentage
	    {
		    get
		    {
			    float percentage = 0.0f;

			    m_Mutex.WaitOne();

			    // A Num of 0 gives 0 instead of dividing by zero; Current 3 of Num 12 gives 0.25.
			    if (m_Num > 0)
				    percentage = (float)m_Current / (float)m_Num;

			    m_Mutex.ReleaseMutex();

			    return percentage;
		    }
	    }

	    public int Current
	    {
		    get {
			    m_Mutex.WaitOne();
			    int value = m_Current;
			    m_Mutex.ReleaseMutex();
			    return value;
		    }
		    set {
			    m_Mutex.WaitOne();
			    m_Current = value;
			    m_Mutex.ReleaseMutex();
		    }
	    }

	    public int Num
	    {
		    get {
			    m_Mutex.WaitOne();
			    int value = m_Num;
			    m_Mutex.ReleaseMutex();
			    return value;
		    }
		    set {
			    m_Mutex.WaitOne();
			    m_Num = value;
			    m_Mutex.ReleaseMutex();
		    }
	    }
    };


    public static bool CheckSpace(ulong neededSpace)
    {
        // Always reports enough space. The logged estimate is whole mebibytes plus one, so
        // 5,000,000 bytes logs "<5MB" (4 from integer division, plus 1).
        WriteLog("CheckSpace not supported for this device, guessing there is enough space (<" + (1ul + neededSpace / 1024ul / 1024ul) + "MB).");
        return true;
    }
	
    public int ListLength
    {
        // Zero until Awake creates the list.
        get { return (m_Filelist == null) ? 0 : m_Filelist.Count; }
    }

    public int DownloadedCount
    {
        get { return m_CountDownloaded; }
    }

    public float LastPercent
    {
        get { return m_Lastpercent; }
    }

    public bool IsError
    {
        get { return m_ErrorCount >= ERROR_RETRYS; }
    }

    public CProgress UnpackProgress
    {
        get { return m_UnpackProgress; }
    }

    public CProgress CheckProgress
    {
        get { return m_CheckProgress; }
    }

	/// <summary>
	/// Locks m_Mutex on every access and logs each change.
	/// </summary>
	private EThreadStatus ThreadAnswer
    {
	    get {
		    m_Mutex.WaitOne();
		    EThreadStatus value = m_ThreadAnswer;
		    m_Mutex.ReleaseMutex();
		    return value;
	    }
	    set {
		    m_Mutex.WaitOne();
		    WriteLog ("Change ThreadAnswer from [" + m_ThreadAnswer + "] to [" + value + "]");
		    m_ThreadAnswer = value;
		    m_Mutex.ReleaseMutex();
	    }
    }

	private enum EThreadStatus
	{
		INVALID = 0,
		DONE,
		SIZE_MISMATCH,
		ERROR,
	};

    // ----------------------------------------------
    //Getter/Setter
    public DownloadState ActState
    {
        get {
            return m_ActState;
        }
        set {
            WriteLog ("Change State from [" + m_ActState + "] to [" + value + "]");
            m_ActState = value;
        }
    }
    //
    // ----------------------------------------------

    public void Awake()
    {
        // instance is only assigned in Start, so a copy is destroyed only once an earlier manager
        // has started. Otherwise the lists, mutex, counters and flags are reset.
        if (instance != null)
        {
            Destroy(this.gameObject);
        }
        else
        {
            m_Filelist = new List<string>();
            m_Sizelist = new List<long>();
            m_Mutex = new Mutex();
            m_Lastpercent = -1;
            m_CountDownloaded = 0;
            m_ErrorCount = 0;
            m_ErrorStatusTimer = 0;
            // Holding the mutex around the setter works because the setter re-enters the same
            // mutex on the same thread.
            m_Mutex.WaitOne();
            this.ThreadAnswer = EThreadStatus.INVALID;
            m_Mutex.ReleaseMutex();
            m_Datapath = "";
            m_HdCacheText = "";
            m_HdIsOn = false;
            m_SomethingWentWrong = false;
        }
    }

    /// <summary>
    /// DontDestroyOnLoad keeps the manager across scene loads until Finish destroys it.
    /// </summary>
    public void Start()
    {
        instance = this;
        DontDestroyOnLoad(this);
        ActState = DownloadState.Init;
    }

	/// <summary>
	/// Returns [build, flag], and a flag of "0" makes Init finish without downloading. In the
	/// editor the result is always "0","0".
	/// </summary>
	public static string[] getDownloadVersion()
	{

        if (!string.IsNullOrEmpty(ForcedDownload))
        {
            string[] temparray = new string[2];
            temparray[0] = ForcedDownload.Substring(0, ForcedDownload.Length - 2);
            temparray[1] = ForcedDownload.Substring(ForcedDownload.Length - 1);
            return temparray;
        }
        else
        {
            if (Application.isEditor)
            {
                string[] temparray = new string[2];
                temparray[0] = "0";
                temparray[1] = "0";
                return temparray;
            }
            else
            {
                // BuildNumber must contain '_' so that index 1 exists. The flag ends up "0" here,
                // so outside the editor a download only runs when ForcedDownload is set.
                string[] t = CDralaviaAppInfo.BuildNumber.Split('_');
                t[1] = "1";
                t[1] = "0";
                return t;
            }
        }
	}
	
	public void Update()
    {
        //delay for loading
        if (startTimer > 0) { startTimer -= Time.deltaTime; }
        else
        {
            // Every state except Finish pauses on an error. A new message starts a
            // STATUS_ERROR_TIME countdown, and each frame returns early until it expires. The
            // message is then cleared, and the pending state runs on the next frame.
            if (ActState != DownloadState.Finish)
            {
                if (m_ErrorStatusTimer > 0)
                {
                    m_ErrorStatusTimer -= Time.deltaTime;
                    if (m_ErrorStatusTimer < 0) {
                        ErrorMessage = "";
                    }
                    return;
                }
                else if (!string.IsNullOrEmpty(ErrorMessage))
                {
                    m_ErrorStatusTimer = STATUS_ERROR_TIME;
                    return;
                }
            }
            switch (ActState)
            {
                case DownloadState.Init:
                    // Set before startDownload so that the next frame waits for the list request.
                    ActState = DownloadState.CheckFiles;
                    // The data folder is "Data/" under persistentDataPath in the editor and under
                    // dataPath elsewhere.
                    if (Application.isEditor)
                        m_Datapath = Application.persistentDataPath + "/Data/";
                    else
                        m_Datapath = Application.dataPath + "/Data/";
                    // createDir drops everything after the last '/', and m_Datapath ends with '/',
                    // so this creates the Data folder itself.
                    if (!Directory.Exists(m_Datapath)) createDir(m_Datapath);
                    // A marker left by an earlier complete run turns HD mode on. It is deleted
                    // here and rewritten only when CopiedAll succeeds again.
                    if (File.Exists(m_Datapath + "hdon"))
                    {
                        m_HdIsOn = true;
                        HDModeIsOn = true;
                        File.Delete(m_Datapath + "hdon");
                    }

                    string[] t = getDownloadVersion();
                    m_ActBuildNumber = t[0] + "_" + t[1];
                    WriteLog("Check HD-files for BuildNumber '" + m_ActBuildNumber + "' at " + serveraddress);
                    // startDownload with no argument requests the file list rather than a file.
                    if (t[1] == "0")
                        ActState = DownloadState.Finish;
                    else
                        startDownload();
                    break;
                case DownloadState.CheckFiles:
                    // A missing request goes to DownloadInit. A failed list request retries from
                    // Init, which re-reads the version and asks again.
                    if (m_WWWObject == null)
                        makeError(DownloadState.DownloadInit);
                    else if (m_WWWObject.error != "" && m_WWWObject.error != null)
                        makeError(DownloadState.Init);
                    else if (m_WWWObject.isDone)
                    {
                        if (m_UnloadAssets == null || m_UnloadAssets.isDone) m_UnloadAssets = Resources.UnloadUnusedAssets();
                        if (m_WWWObject.bytes.Length > 0)
                        {
                            m_HdCacheText = ByteArrayToString(m_WWWObject.bytes);
                            // Entries are split on '|' with empty ones dropped. Each entry is
                            // name~size~checksum, and size and checksum are optional; for example
                            // "tex/a.png~2048~12345".
                            string[] filelist = ByteArrayToString(m_WWWObject.bytes).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                            WriteLog("Starting CRC-Check thread");
                            ErrorMessage = "";
                            m_ErrorCount = 0;
                            m_CheckProgress.Num = filelist.Length;
                            m_CheckProgress.Current = 0;
                            ParameterizedThreadStart threadStart = new ParameterizedThreadStart(CheckFiles);

                            // Any earlier check thread is aborted before a new one starts.
                            if (m_CheckThread != null && m_CheckThread.IsAlive) m_CheckThread.Abort();
                            m_CheckThread = new Thread(threadStart);
                            m_CheckThread.Start(filelist);
                            ActState = DownloadState.WaitForCheckFiles;

                            WriteLog("CRC-Check thread started");
                        }
                        else
                        {
                            // An empty response means this build has nothing to download.
                            WriteLog("No textures for buildnumber " + m_ActBuildNumber + " found");
                            ActState = DownloadState.Finish;
                        }
                    }
                    break;
                case DownloadState.WaitForCheckFiles:
                    // Waits until the check thread has ended and the mutex can be taken within 1
                    // ms, so the lists are no longer being written.
                    if ((m_CheckThread == null || !m_CheckThread.IsAlive) && m_Mutex.WaitOne(1))
                    {
                        WriteLog("CRC-Check done");
                        WriteLog("Need to download " + m_Filelist.Count + " files");
                        ActState = DownloadState.DownloadInit;
                        if (m_CheckThread != null && m_CheckThread.IsAlive) m_CheckThread.Abort();
                        m_CheckThread = null;
                        m_Mutex.ReleaseMutex();

                        //check download size
                        long neededSpace = 0;
                        // Sizes come from the list, and entries without a size add 0.
                        for (int i = 0; i < m_Sizelist.Count; i++) neededSpace += m_Sizelist[i];
                        if (!CheckSpace((ulong)neededSpace))
                        {
                            ErrorMessage = CSingleton<CDralaviaLocaManager>.GetInstance().Get(1001496);
                            ActState = DownloadState.Finish;
                        }
                    }
                    break;
                case DownloadState.DownloadInit:
                    ErrorMessage = "";
                    if (m_UnloadAssets == null || m_UnloadAssets.isDone) m_UnloadAssets = Resources.UnloadUnusedAssets();
                    if (m_Filelist.Count == 0) ActState = DownloadState.DownloadedAll;
                    else {
                        ActState = DownloadState.DownloadFile;
                        // The head name is appended to the query as it stands, without URL
                        // encoding.
                        startDownload("&file=" + (m_Filelist[0]));
                    }
                    break;
                case DownloadState.DownloadFile:
                    // A missing request goes to DownloadInit. A request error retries this state,
                    // but makeError disposes the request, so the next pass finds none and goes to
                    // DownloadInit, which requests the same head file again.
                    if (m_WWWObject == null)
                        makeError(DownloadState.DownloadInit);
                    else if (m_WWWObject.error != "" && m_WWWObject.error != null)
                        makeError(DownloadState.DownloadFile);
                    else if (m_WWWObject.isDone)
                    {
                        WriteLog("Download at 100% (" + m_WWWObject.size + " | " + m_Filelist[0] + ")");

                        // An empty body counts as a failure and restarts from DownloadInit.
                        if (m_WWWObject.size == 0)
                        {
                            ErrorMessage = "File '" + m_Filelist[0] + "' from server was empty";
                            WriteLogError(ErrorMessage);
                            makeError(DownloadState.DownloadInit);
                            return;
                        }

                        WriteLog("Starting unpack thread");
                        m_UnpackProgress.Current = 0;
                        if (m_UnpackThread!=null && m_UnpackThread.IsAlive) m_UnpackThread.Abort();

                        // The answer is reset under the mutex before the thread starts, so a DONE
                        // left from the previous file cannot be read as this file's result.
                        m_Mutex.WaitOne();
                        this.ThreadAnswer = EThreadStatus.INVALID;
                        m_Mutex.ReleaseMutex();

                        ParameterizedThreadStart threadStart = new ParameterizedThreadStart(Unpack);
                        m_UnpackThread = new Thread(threadStart);
                        // The downloaded bytes are passed straight to the thread.
                        m_UnpackThread.Start(m_WWWObject.bytes);
                        ActState = DownloadState.WaitForUnpacking;

                        WriteLog("Unpack thread started");
                    }
                    else m_Lastpercent = m_WWWObject.progress;
                    break;
                case DownloadState.WaitForUnpacking:
                    // Same wait as for the check thread: the thread must have finished and the
                    // mutex must be free.
                    if ((m_UnpackThread == null || !m_UnpackThread.IsAlive) && m_Mutex.WaitOne(1))
                    {
                        // Any answer other than DONE, including SIZE_MISMATCH, retries from
                        // DownloadInit with the file still at the head of the list.
                        if (this.ThreadAnswer != EThreadStatus.DONE)
                        {
                            ErrorMessage = "Unpacking error: " + this.ThreadAnswer;
                            this.ThreadAnswer = EThreadStatus.INVALID;
                            WriteLogError(ErrorMessage);
                            makeError(DownloadState.DownloadInit);
                            m_Mutex.ReleaseMutex();
                            return;
                        }
                        // On success, the error count and progress are reset, the downloaded count
                        // rises and the head entry is dropped. The next DownloadInit then moves on
                        // to the following file.
                        this.ThreadAnswer = EThreadStatus.INVALID;
                        m_Mutex.ReleaseMutex();
                        ActState = DownloadState.DownloadInit;

                        killWWW();
                        
                        ErrorMessage = "";
                        m_ErrorCount = 0;
                        m_Lastpercent = -1;
                        m_CountDownloaded++;
                        setDontBackupFileIntern(m_Datapath + m_Filelist[0]);
                        removeFirstFromList();
                    }
                    break;
                case DownloadState.DownloadedAll:
                    //copy files
                    if (!Application.isEditor)       //Disabled when running from Editor!
                    {
                        // Every file under dataPath that is not yet in the data folder is copied
                        // there under its relative path, with backslashes turned into '/'. With
                        // dataPath "A", "A/tex/b.png" goes to m_Datapath + "tex/b.png".
                        string[] appdatafiles = System.IO.Directory.GetFiles(Application.dataPath, "*.*", System.IO.SearchOption.AllDirectories);
                        for (int i = 0; i < appdatafiles.Length; i++)
                        {
                            string pathFrom = appdatafiles[i].Replace('\\', '/');
                            string pathTo = m_Datapath + appdatafiles[i].Substring(Application.dataPath.Length + 1).Replace('\\', '/');
                            if (!File.Exists(pathTo))
                            {
                                try
                                {
                                    createSymlinkIntern(appdatafiles[i], pathTo);
                                    setDontBackupFileIntern(pathTo);
                                }
                                catch (Exception ex)
                                {
                                    // A copy failure ends the run without writing the marker,
                                    // because CopiedAll is skipped.
                                    WriteLogError("FileCopy Error: " + ex.Message);

                                    //quit in error state
                                    ActState = DownloadState.Finish; 
                                    return;
                                }
                            }
                        }
                    }
                    ActState = DownloadState.CopiedAll;
                    break;
                case DownloadState.CopiedAll:
                    // The marker holds the list text, and its presence at the next Init turns HD
                    // mode on.
                    if (!m_SomethingWentWrong)
                    {
                        StreamWriter sw = File.CreateText(m_Datapath + "hdon");
                        try {
                            sw.Write(m_HdCacheText);
                            sw.Close();
                        }finally{
                            if (sw != null) sw.Dispose();
                        }
                        HDDownloadFinished = true;
                        WriteLog("Finished with downloading");
                    }
                    else
                        WriteLog("Finished with downloading; but there was a checksum or filesize error");
                    ActState = DownloadState.Finish;
                    break;
                case DownloadState.Finish:
                    //Destroy Data-DownloadManager
                    instance = null;
                    // Clearing instance lets a later manager take over.
                    Destroy(this.gameObject);
                    break;
            }
        }
    }

    /// <summary>
    /// Creates the parent folder of pathTo and, outside the editor, copies the file; File.Copy
    /// throws if pathTo already exists.
    /// </summary>
    private void createSymlinkIntern(string pathFrom, string pathTo)
    {
        createDir(pathTo);
        if (!Application.isEditor)
            File.Copy(pathFrom, pathTo);
    }

    private void setDontBackupFileIntern(string filePath)
    {

    }

    private void addToList(string file, long size)
    {
        m_Filelist.Add(file);
        m_Sizelist.Add(size);
    }

    private void removeFirstFromList()
    {
        m_Mutex.WaitOne();
        m_Filelist.RemoveAt(0);
        m_Sizelist.RemoveAt(0);
        m_Mutex.ReleaseMutex();
    }

    /// <summary>
    /// Reads the whole file into memory and computes its checksum bytes. These are compared byte by
    /// byte with the four bytes of neededChecksum in machine byte order, and a length difference
    /// fails at once. copyStream also updates m_UnpackProgress.Current along the way.
    /// </summary>
    private bool testChecksum(string filepath, uint neededChecksum)
    {
        //open
        FileStream f = File.OpenRead(filepath);
        MemoryStream ms = new MemoryStream();
        byte[] b = new byte[4096];
        copyStream(f, ms,b);
        f.Close();
        f.Dispose();

        //read
        byte[] result = ms.ToArray();
        ms.Close();
        ms.Dispose();

        byte[] fileChecksum = CChecksumCalculator.Instance.ComputeChecksumBytes(result, true);
        WriteLog("File Checksum = [" + BitConverter.ToUInt32(fileChecksum, 0) + "]; Need: [" + neededChecksum + "]" );

        byte[] RequestedChecksum = BitConverter.GetBytes(neededChecksum);

        //calc and test checksum
        if (fileChecksum.Length != RequestedChecksum.Length)
            return false;
        for (int i = 0; i < fileChecksum.Length; i++)
            if (fileChecksum[i] != RequestedChecksum[i]) return false;
        return true;
    }

    private void startDownload()
    {
        startDownload("");
    }

    private void startDownload(string path)
    {
        if (m_WWWObject!=null) killWWW();
        // Random.Range with int arguments excludes the upper bound, so rnd runs from 1000 to 9999
        // and changes with each request.
        string url = "http://" + serveraddress + "/download.php?rnd=" + UnityEngine.Random.Range(1000, 10000) + "&buildid=" + m_ActBuildNumber + path;

        WriteLog("GetWWW: " + url);

        m_WWWObject = new WWW(url);
    }

    /// <summary>
    /// Each call counts one failure, records the request error if there is one and disposes the
    /// request. It then returns to repeatState, or goes to Finish once ERROR_RETRYS failures are
    /// reached. The count is reset only when a list is parsed or a file unpacks.
    /// </summary>
    private void makeError(DownloadState repeatState)
    {
        m_Lastpercent = -1;
        m_ErrorCount++;

        if (m_WWWObject != null)
        {
            if (m_WWWObject.error != null && m_WWWObject.error != "") 
            { 
                ErrorMessage = m_WWWObject.error; 
                WriteLogError("Downloader: " + ErrorMessage); 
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
        }
        else
            ActState = repeatState;
        
    }

    /// <summary>
    /// True only when m_Datapath + file resolves to a path strictly below the data folder. A
    /// trailing separator is added to the base so that a sibling such as "DataX" cannot match by
    /// prefix. With base "/d/Data/", "../x" fails, and an empty name fails because it resolves to
    /// the folder itself. Any path exception gives false.
    /// </summary>
    private bool isInsideDataPath(string file)
    {
        try
        {
            string basePath = Path.GetFullPath(m_Datapath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()) && !basePath.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(m_Datapath + file);
            return fullPath.Length > basePath.Length && fullPath.StartsWith(basePath, StringComparison.Ordinal);
        }
        catch (Exception)
        {
            return false;
        }
    }

    private static void createDir(string path)
    {
        // Keeps the part before the last '/', so "/d/Data/tex/a.png" yields "/d/Data/tex", and
        // CreateDirectory also makes missing parents. The path must contain '/', otherwise
        // Substring gets -1 and throws.
        string p = path.Substring(0, path.LastIndexOf("/"));
        if (!Directory.Exists(p)) Directory.CreateDirectory(p);
    }

    private string ByteArrayToString(byte[] arr)
    {
        // ASCII decoding turns bytes above 127 into '?'.
        System.Text.ASCIIEncoding enc = new System.Text.ASCIIEncoding();
        return enc.GetString(arr);
    }

    private void killWWW()
    {
        // Does nothing when no request exists.
        if (m_WWWObject != null) { m_WWWObject.Dispose(); m_WWWObject = null; }
    }

    private void copyStream(Stream source, Stream destination, byte[] buffer)
    {
        // Returns without copying if a stream or the buffer is missing or the buffer is under 128
        // bytes.
        if (source == null || destination == null || buffer == null || buffer.Length < 128) return;

        m_UnpackProgress.Current = 0;

        bool   copying = true;
        int    alreadyRead = 0;

        // Reads until Read returns 0, and after each read sets Current to the running byte count.
        while (copying)
        {
            int bytesread = source.Read(buffer, 0, buffer.Length);
            alreadyRead += bytesread;
            if (bytesread > 0) {
                destination.Write(buffer, 0, bytesread);
            } else {
                copying = false;
            }
            m_UnpackProgress.Current = alreadyRead;
        }
    }

    //LOG
    private static void WriteLog(string text)
    {
        CDralaviaDebug.Log("[DownloadManager] " + text, CDralaviaLogType.Loading);
    }
    private static void WriteLogError(string text)
    {
        CDralaviaDebug.LogError("[DownloadManager] " + text, CDralaviaLogType.Loading);
    }



    // ----------------------------------------------
    //Threads

    public void CheckFiles(object param)
    {
        // Runs on the check thread and holds m_Mutex for the whole pass, which is what
        // WaitForCheckFiles waits on. The counter starts at 1, so Current equals Num after the
        // last entry.
        m_Mutex.WaitOne();

        //check this file
        string[] data = param as string[];
        int counter = 1;
        foreach (string line in data)
        {
            m_CheckProgress.Current = counter++; 
            string[] fields = line.Split('~');

            // Names that resolve outside the data folder are logged and skipped.
            if (!isInsideDataPath(fields[0]))
            {
                WriteLogError("'" + fields[0] + "' is not a file inside the data folder ... skipped");
                continue;
            }

            if (!File.Exists(m_Datapath + fields[0]))
            {
                WriteLog(fields[0] + " does not exist ... add to download list");
                long size = 0;
                // A missing file is queued with its listed size, or 0 when no size is listed.
                if (fields.Length > 1) size = long.Parse(fields[1]);
                addToList(fields[0], size);
            }
            else if (fields.Length > 1 && long.Parse(fields[1]) > 0 && new FileInfo(m_Datapath + fields[0]).Length != long.Parse(fields[1]))
            {
                // The size check runs only when the listed size is above 0. In HD mode a
                // mismatching file is kept and only flagged, so it is not downloaded again and the
                // marker is not rewritten.
                if (!m_HdIsOn)
                {
                    WriteLog(fields[0] + " has not the correct size. Redownload it");
                    File.Delete(m_Datapath + fields[0]);
                    addToList(fields[0], long.Parse(fields[1]));
                }
                else
                {
                    m_SomethingWentWrong = true;
                    WriteLog(fields[0] + " has not the correct size. Ignoring in HDMode");
                }
            }
            else if (fields.Length > 2 && uint.Parse(fields[2]) > 0 && !testChecksum(m_Datapath + fields[0], uint.Parse(fields[2])))
            {
                // The checksum test runs only for existing files that passed or skipped the size
                // test and have a non-zero listed checksum; HD mode again only flags a failure.
                if (!m_HdIsOn)
                {
                    WriteLog(fields[0] + " checksum failed. Redownload it");
                    File.Delete(m_Datapath + fields[0]);
                    addToList(fields[0], long.Parse(fields[1]));
                }
                else
                {
                    m_SomethingWentWrong = true;
                    WriteLog(fields[0] + " checksum failed. Ignoring in HDMode");
                }
            }
        }
        m_Mutex.ReleaseMutex();
    }



    /// <summary>
    /// Decompresses the head file's bytes with bzip2 into the data folder and reports DONE,
    /// SIZE_MISMATCH or ERROR through ThreadAnswer. An entry listed without a size expects 0 bytes,
    /// so any non-empty output gives SIZE_MISMATCH.
    /// </summary>
    public void Unpack(object param)
    {
        bool ErrorOccured = false;
        DateTime startTime = DateTime.Now;
        
        m_UnpackProgress.Current = 0;
        m_UnpackProgress.Num = (int)m_Sizelist[0];
        Byte[] data		= param as Byte[];
        CBZip2InputStream instr = null;
        FileStream outstr = null;

        try
        {
            instr = new CBZip2InputStream(new MemoryStream(data), false, false);
            createDir(m_Datapath + m_Filelist[0]);
            outstr = File.Create(m_Datapath + m_Filelist[0]);
            byte[] buffer = new byte[4096];
            copyStream(instr, outstr, buffer);

            outstr.Flush();
            if (outstr.Length == m_Sizelist[0])
                ThreadAnswer = EThreadStatus.DONE;
            else
                ThreadAnswer = EThreadStatus.SIZE_MISMATCH;
        }
        catch(Exception ex)
        {
            ThreadAnswer = EThreadStatus.ERROR;
            WriteLogError("Unpackthread ERROR: " + ex.ToString());
            ErrorOccured = true;
        }
        // The streams are closed after the try, on both the success path and the failure path.
        if (instr != null) 
        {
            instr.Close();
            instr.Dispose();
            instr = null;
        }
        if (outstr != null)
        {
            outstr.Close();
            outstr.Dispose();
            outstr = null;
        }


        //to see the text for a while, even if unpacking was too fast
        int millisPassed = (int)((DateTime.Now - startTime).TotalMilliseconds);
        // Without an error, the thread lasts at least 2 s: 500 ms of work sleeps another 1500 ms,
        // keeping WaitForUnpacking waiting that long.
        if (!ErrorOccured && millisPassed < 2000) System.Threading.Thread.Sleep(2000 - millisPassed);
        WriteLog("Unpacking Thread lasts " + millisPassed+"ms ("+ (int)((DateTime.Now - startTime).TotalMilliseconds) + "ms)");
    }



    // ----------------------------------------------
}
