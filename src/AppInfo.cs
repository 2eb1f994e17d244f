/*
 * Lazily created shared state holder keeping scene indices and their scene names, server
 * endpoints, the local movie folder, and the logged-in user's and current selection's values.
 * Scenes read and write it across scene changes. Instance creates the object on first access and
 * returns the same one afterwards, and because it lives in a static field rather than on a
 * GameObject it survives scene loads. SetSceneName must be assigned before the Loading scene reads
 * GetSceneName.
 */
using System.Collections;
using UnityEngine;

public class AppInfo
{
    /// <summary>
    /// Index constants used as keys into sceneLinkList; each needs a matching entry there, e.g.
    /// sceneDown 5 maps to "Download".
    /// </summary>
    public readonly int sceneLogin = 0;
    public readonly int sceneStep = 1;
    public readonly int sceneMonth = 2;
    public readonly int sceneDay = 3;
    public readonly int scenePlayer = 4;
    public readonly int sceneDown = 5;

    /// <summary>
    /// Keys are boxed ints, so lookups must pass an int; a key outside 0 to 5 yields null, and the
    /// ToString calls below then throw NullReferenceException.
    /// </summary>
    private Hashtable sceneLinkList = new Hashtable()
    {
        {0, "Login"},
        {1, "Step"},
        {2, "Month"},
        {3, "Day"},
        {4, "Player"},
        {5, "Download"},
        
    };

    public readonly string LOGIN_URL = "http://admin.learnhub.example/api/login_proc.asp";
    public readonly string SESSIONID_URL = "http://admin.learnhub.example/api/sessionid_call.asp";
    public readonly string LIST_URL = "http://203.0.113.10/appinfo/compact/list_info.php";
    public readonly string MONTH_URL = "http://203.0.113.10/appinfo/compact/month_list.php";
    public readonly string VIDEO_URL = "http://resource.learnhub.example/contentapp/";
    public readonly string IMAGE_URL = "http://resource.learnhub.example/contentapp/images/";
    public readonly string INFO_URL= "http://203.0.113.10/appinfo/compact/video_info.php";
    public readonly string VIDEO_COUNT_URL= "http://203.0.113.10/appinfo/compact/video_play_count.php";
    public readonly string VIDEO_PLAY_CK_URL = "http://203.0.113.10/appinfo/compact/login_log.php";

    /// <summary>
    /// streamingAssetsPath resolves per platform; Day looks here for .mp4 files and Download writes
    /// into this folder.
    /// </summary>
    public readonly string FILE_PATH = Application.streamingAssetsPath + "/movie";

    private readonly string loadingSceneName = "Loading";
    private string sceneName = "";
    public string LoadingSceneName { get { return loadingSceneName; } }
    public string GetSceneName { get { return sceneName; } }

    /// <summary>
    /// Write-only: the index is turned into a scene name when assigned, e.g. SetSceneName = 3
    /// stores "Day".
    /// </summary>
    public int SetSceneName
    {
        set
        {
            sceneName = sceneLinkList[value].ToString();
        }
    }

    public string GetSceneNameList(int _n)
    {
        return sceneLinkList[_n].ToString();
    }

    /// <summary>
    /// Title X offsets indexed by step number minus one, e.g. step 2 gives 2.6; values are boxed
    /// floats, so GetStepTitleX unboxes them with a cast.
    /// </summary>
    private Hashtable stepTitleX = new Hashtable()
    {
        {0, 233.5f},
        {1, 2.6f},
        {2, -224.5f}
    };

    public float GetStepTitleX(int _n)
    {
        return (float)stepTitleX[_n];
    }

    /// <summary>
    /// Defaults before any selection are step 2, month 1 and day 0; Step, Month and Day overwrite
    /// them as the user navigates.
    /// </summary>
    private int stepNum = 2;
    private int monthNum = 1;
    private int dayNum = 0;
    private int moveNum = 1;
    private string userId = "";
    private string myName = "";
    private string jisaSeq = "";
    private string sessionID = "";
    private string age5 = "";
    private string age6 = "";
    private string age7 = "";
    private string master = "";
    private string myVideoName = "";
    private string videoSeq = "";

    public int StepNum { get { return stepNum; } set { stepNum = value; } }
    public int MonthNum { get { return monthNum; } set { monthNum = value; } }
    public int DayNum { get { return dayNum; } set { dayNum = value; } }
    public int MoveNum { get { return moveNum; } set { moveNum = value; } }
    public string UserId { get { return userId; } set { userId = value; } }
    public string MyName { get { return myName; } set { myName = value; } }
    public string JisaSEQ { get { return jisaSeq; } set { jisaSeq = value; } }
    public string SessionID { get { return sessionID; } set { sessionID = value; } }
    public string AGE5 { get { return age5; } set { age5 = value; } }
    public string AGE6 { get { return age6; } set { age6 = value; } }
    public string AGE7 { get { return age7; } set { age7 = value; } }
    public string Master { get { return master; } set { master = value; } }
    public string MyVideoName { get { return myVideoName; } set { myVideoName = value; } }
    public string VideoSEQ { get { return videoSeq; } set { videoSeq = value; } }

    private static AppInfo _Instance;

    public static AppInfo Instance
    {
        get
        {
            if(_Instance == null)
            {
                _Instance = new AppInfo();
            }
            return _Instance;
        }
    }
}
