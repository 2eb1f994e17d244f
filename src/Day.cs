/*
 * Day selection screen for the chosen step and month: it offsets the title graphic, posts step and
 * month to the list endpoint, and sets up one button per returned entry. Entries with STATE "N"
 * are locked and open the not-ready alert. Others check whether their .mp4 exists under FILE_PATH
 * and are greyed with a download icon when it doesn't. Clicking an available day first verifies
 * the session with the server; SessionIDResult then shows an error, the download prompt, or
 * changes to the player scene, depending on the isVideo flag set by the click.
 */
using UnityEngine;
using UnityEngine.UI;

public class Day : MonoBehaviour
{
    public Button[] dayBtn;
    public GameObject lockIcon;
    public GameObject downIcon;
    public GameObject title;
    
    public GameObject loading;
    public Alert01 alert;
    public Alert02 alert2;

    private ConnectManager connect;
    private SceneMove sceneMove;

    private bool isVideo;

    private void Start()
    {
        sceneMove = new SceneMove();
        connect = new ConnectManager();

        // Each step shifts the title 428 left and each month 80 up; e.g. step 2, month 3 gives
        // (-428, 160).
        title.GetComponent<RectTransform>().anchoredPosition = new Vector2((428f * (AppInfo.Instance.StepNum -1)) * -1f, (AppInfo.Instance.MonthNum - 1) * 80f);

        WWWForm form = new WWWForm();
        form.AddField("step", AppInfo.Instance.StepNum);
        form.AddField("month", AppInfo.Instance.MonthNum);

        resultFunction returnData = ListInfo;
        StartCoroutine(connect.SendData(AppInfo.Instance.LIST_URL, "post", form, null, false, returnData));
    }

    private void ListInfo(string _result)
    {
        JSONObject data = new JSONObject(_result);

        // Stops at whichever is shorter, the reply or dayBtn; entry i drives button i and the Lock
        // or Down child numbered i + 1.
        for (int i = 0; i < data.Count && i < dayBtn.Length; i++)
        {
            string stateData = data[i]["STATE"].ToString().Replace("\"", "");
            int num = i + 1;

            if(dayBtn[i] == null)
            {
                break;
            }
            else
            {
                if (stateData == "N")
                {
                    lockIcon.transform.Find("Lock" + num).gameObject.SetActive(true);
                    dayBtn[i].gameObject.GetComponent<Image>().color = new Color(0.29411766f, 0.29411766f, 0.29411766f);
                    dayBtn[i].onClick.AddListener(delegate ()
                    {
                        alert.Open("준비중입니다.");
                    });
                }
                else
                {
                    // fileName is captured by the listeners below and copied to MyVideoName, which
                    // Download reads to build its URL.
                    string fileName = data[i]["FILENAME"].ToString().Replace("\"", "") + ".mp4";
                    if (!System.IO.File.Exists(AppInfo.Instance.FILE_PATH + "/" + fileName))
                    {
                        downIcon.transform.Find("Down" + num).gameObject.SetActive(true);
                        dayBtn[i].gameObject.GetComponent<Image>().color = new Color(0.29411766f, 0.29411766f, 0.29411766f);
                        dayBtn[i].onClick.AddListener(delegate ()
                        {
                            // The download path leaves DayNum unchanged; only the play path below
                            // records it.
                            isVideo = false;
                            AppInfo.Instance.MyVideoName = fileName;
                            resultFunction returnData = SessionIDResult;
                            StartCoroutine(connect.SendData(AppInfo.Instance.SESSIONID_URL + "?uid=" + AppInfo.Instance.UserId + "&jisa_seq=" + AppInfo.Instance.JisaSEQ, "post", null, null, false, returnData));
                        });
                    }
                    else
                    {
                        dayBtn[i].onClick.AddListener(delegate ()
                        {
                            isVideo = true;
                            AppInfo.Instance.DayNum = num;
                            AppInfo.Instance.MyVideoName = fileName;
                            resultFunction returnData = SessionIDResult;
                            StartCoroutine(connect.SendData(AppInfo.Instance.SESSIONID_URL + "?uid=" + AppInfo.Instance.UserId + "&jisa_seq=" + AppInfo.Instance.JisaSEQ, "post", null, null, false, returnData));
                        });
                    }
                }
            }

        }
    }

    private void SessionIDResult(string _result)
    {
        JSONObject getData = new JSONObject(_result);

        // A missing RESULT makes result null, which fails the "OK" test; MSG falls back to the raw
        // reply text.
        string result = getData["RESULT"]?.ToString().Replace("\"", "");
        string msg = getData["MSG"]?.ToString().Replace("\"", "") ?? _result;

        if (result != "OK")
        {
            loading.SetActive(false);
            alert.Open(msg);
            return;
        }

        string sessionid = getData["SESSIONID"].ToString().Replace("\"", "");

        Debug.Log("session: " + (AppInfo.Instance.SessionID == sessionid ? "match" : "mismatch"));

        // The session id stored at login must equal the server's current one before either
        // downloading or playing.
        if (AppInfo.Instance.SessionID != sessionid)
        {
            alert.Open("다른 곳에서 로그인 중입니다. 관리자에게 문의해 주세요.");
            return;
        }
        if (!isVideo)
        {
            alert2.Open("콘텐츠를 다운로드 하시겠습니까?");
            return;
        }
        sceneMove.Change(AppInfo.Instance.scenePlayer, loading);
    }
}
