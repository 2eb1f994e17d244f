/*
 * Login screen: it validates the typed id and password locally, posts them to LOGIN_URL, and on an
 * OK reply copies TNAME, JISA_SEQ, SESSIONID, ADMINYN and AGE5 to AGE7 into AppInfo before
 * changing to the step scene. It remembers the id in PlayerPrefs through Cookie when the save-id
 * checkbox is on and restores it in Start. With the box off, a successful login clears all stored
 * prefs.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Globalization;

public class Login : MonoBehaviour
{
    public Button loginBtn;
    public Button idCheckBoxBtn;

    public InputField idInputField;
    public InputField pwInputField;
    
    public GameObject loading;
    public Alert01 alert;
    public GameObject bg;

    private SceneMove sceneMove;
    private Cookie cookie;
    private ConnectManager connect;
    private GameObject checkBoxObj;
    private GameObject checkBoxObjOn;
    private GameObject checkBoxObjOff;
    private GameObject dialog;
    private bool isSaveID = false;

    private string userId = "";
    private string userPw = "";

    void Awake()
    {
        // Screen.sleepTimeout is global, so the screen stays awake for the rest of the app run,
        // not just this scene.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // Start is called before the first frame update
    void Start()
    {
        sceneMove = new SceneMove();
        cookie = new Cookie();
        connect = new ConnectManager();

        checkBoxObj = idCheckBoxBtn.gameObject;
        // Only the "On" child is toggled; its visibility mirrors isSaveID.
        checkBoxObjOn = checkBoxObj.transform.Find("On").gameObject;

        loginBtn.onClick.AddListener(LoginSet);
        idCheckBoxBtn.onClick.AddListener(CheckBoxSetting);

        // The key must exist and also hold "on" for the saved id to be restored.
        if (cookie.OnAccount("id_save") && cookie.GetVal("id_save") == "on")
        {
            isSaveID = true;
            checkBoxObjOn.SetActive(true);
            idInputField.text = cookie.GetVal("user_id");
        }
    }

    private void OnGUI()
    {
    }

    void LoginSet()
    {
        // Checks run in order and stop at the first failure, so one alert shows; e.g. an empty id
        // is reported before an empty password.
        char[] idText = idInputField.text.ToCharArray();
        char[] pwText = pwInputField.text.ToCharArray();

        if (idInputField.text == "")
        {
            alert.Open("아이디를 입력해 주세요.");
            return;
        }
        // OtherLetter covers uncased scripts such as Hangul syllables and CJK ideographs; Latin
        // letters and digits pass.
        if (System.Array.Exists(idText, c => char.GetUnicodeCategory(c) == UnicodeCategory.OtherLetter))
        {
            alert.Open("아이디는 한글을 입력할 수 없습니다.");
            return;
        }
        if(HasSpecialCharId(idInputField.text) == true)
        {
            alert.Open("아이디에 사용 하실 수 없는\n특수문자가 포함되어 있습니다.");
            return;
        }
        if (pwInputField.text == "")
        {
            alert.Open("비밀번호를 입력해 주세요.");
            return;
        }
        if (System.Array.Exists(pwText, c => char.GetUnicodeCategory(c) == UnicodeCategory.OtherLetter))
        {
            alert.Open("비밀번호는 한글을 입력할 수 없습니다.");
            return;
        }
        if(HasSpecialCharPw(pwInputField.text))
        {
            alert.Open("비밀번호에 사용 하실 수 없는\n특수문자가 포함되어 있습니다.");
            return;
        }
        // The overlay stays on after a successful reply; only the failure branch in LoginResult
        // hides it.
        loading.SetActive(true);
        
        // Kept in fields because LoginResult runs later and must save the same id that was sent.
        userId = idInputField.text;
        userPw = pwInputField.text;

        WWWForm form = new WWWForm();
        form.AddField("id", userId);
        form.AddField("pwd", userPw);

        resultFunction returnData = LoginResult;
        StartCoroutine(connect.SendData(AppInfo.Instance.LOGIN_URL, "post", form, null, false, returnData));
    }

    void LoginResult(string _result)
    {
        JSONObject getData = new JSONObject(_result);

        // As in Day.SessionIDResult, a missing RESULT fails the check and MSG falls back to the
        // raw reply.
        string result = getData["RESULT"]?.ToString().Replace("\"", "");
        string msg = getData["MSG"]?.ToString().Replace("\"", "") ?? _result;

        if (result != "OK")
        {
            loading.SetActive(false);
            alert.Open(msg);
            return;
        }
        
        AppInfo.Instance.UserId = userId;

        AppInfo.Instance.MyName = getData["TNAME"].ToString().Replace("\"", "");
        AppInfo.Instance.JisaSEQ = getData["JISA_SEQ"].ToString().Replace("\"", "");

        AppInfo.Instance.SessionID = getData["SESSIONID"].ToString().Replace("\"", "");

        AppInfo.Instance.Master = getData["ADMINYN"].ToString().Replace("\"", "");

        AppInfo.Instance.AGE5 = getData["AGE5"].ToString().Replace("\"", "");
        AppInfo.Instance.AGE6 = getData["AGE6"].ToString().Replace("\"", "");
        AppInfo.Instance.AGE7 = getData["AGE7"].ToString().Replace("\"", "");

        Debug.Log("login: " + result);

        if (isSaveID)
        {
            Hashtable cookieVal = new Hashtable()
            {
                {"user_id", userId},
                {"id_save", "on"}
            };

            cookie.OnSave(cookieVal);
        }else
        {
            // DeleteAll wipes every PlayerPrefs key, not only user_id and id_save.
            cookie.AllDelete();
        }

        sceneMove.Change(AppInfo.Instance.sceneStep, loading);
        
    }

    void CheckBoxSetting()
    {
        if(isSaveID)
        {
            isSaveID = false;
            checkBoxObjOn.SetActive(false);
        }else
        {
            isSaveID = true;
            checkBoxObjOn.SetActive(true);
        }
    }

    public bool HasSpecialCharId(string input)
    {
        // Verbatim string, so the backslash is a literal character; each character is tested with
        // Contains, e.g. "a.b" is rejected because of the '.'.
        string specialChar = @"\|!#$%&/()=?»«@£§€{}.-;'<>,+~[]:♡*^";
        foreach (var item in specialChar)
        {
            if (input.Contains(item.ToString())) return true;
        }
        return false;
    }
    public bool HasSpecialCharPw(string input)
    {
        // This list omits !, #, $, %, & and @, which the id list rejects, so those are accepted in
        // passwords.
        string specialChar = @"\|/()=?»«£§€{}.-;'<>,+~[]:♡*^";
        foreach (var item in specialChar)
        {
            if (input.Contains(item.ToString())) return true;
        }
        return false;
    }
}
