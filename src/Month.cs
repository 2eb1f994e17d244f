/*
 * Month selection screen: it moves the step title to the X for the chosen step, then wires month
 * buttons that store MonthNum and change to the day scene. Admins (Master "Y") get every button
 * enabled at once. Other users see all buttons greyed with hover disabled until the month list
 * reply re-enables the months it names.
 */
using UnityEngine;
using UnityEngine.UI;


public class Month : MonoBehaviour
{
    public GameObject stepTexts;
    public GameObject loading;
    public Button[] mBtn;

    private ConnectManager connect;
    private SceneMove sceneMove;
   
    
    void Start()
    {
        sceneMove = new SceneMove();
        connect = new ConnectManager();

        stepTexts.transform.Find("Title").GetComponent<RectTransform>().anchoredPosition = new Vector2(AppInfo.Instance.GetStepTitleX(AppInfo.Instance.StepNum - 1), 0);

        if (AppInfo.Instance.Master == "Y")
        {
            for (int i = 0; i < mBtn.Length; i++)
            {
                // A per-iteration copy; capturing i directly would give every listener mBtn.Length
                // + 1.
                int num = i + 1;
                mBtn[i].onClick.AddListener(delegate ()
                {
                    AppInfo.Instance.MonthNum = num;
                    sceneMove.Change(AppInfo.Instance.sceneDay, loading);
                });
            }
        }
        else
        {
            BtnOnOff();
        }        
    }

    private void OnDestroy()
    {
        sceneMove = null;
        connect = null;
    }

    private void BtnOnOff()
    {
        // Two-digit current local month, e.g. "04", parsed to 4 and posted as "month".
        string strNowTime = System.DateTime.Now.ToString("MM");

        for (int i = 0; i < mBtn.Length; i++)
        {
            mBtn[i].gameObject.GetComponent<Image>().color = new Color(0.29411766f, 0.29411766f, 0.29411766f);
            mBtn[i].gameObject.GetComponent<BtnOver>().enabled = false;
        }

        int nowMonth = int.Parse(strNowTime);

        WWWForm data = new WWWForm();
        data.AddField("month", nowMonth);

        resultFunction returnData = MonthSet;
        StartCoroutine(connect.SendData(AppInfo.Instance.MONTH_URL, "post", data, null, false, returnData));
    }

    private void MonthSet(string _result)
    {
        JSONObject getData = new JSONObject(_result);

        // Each list element is a month number; "0" is skipped and any other value enables the
        // button at that number minus one, e.g. "3" enables mBtn[2].
        foreach (JSONObject item in getData.list)
        {
            string data = item.ToString().Replace("\"", "");
            if(data != "0")
            {
                ButtonSet(int.Parse(data));
            }
        }

    }

    private void ButtonSet(int _n)
    {
        int num = _n;
        mBtn[num-1].onClick.AddListener(delegate ()
        {
            AppInfo.Instance.MonthNum = num;
            sceneMove.Change(AppInfo.Instance.sceneDay, loading);
        });

        mBtn[num - 1].gameObject.GetComponent<Image>().color = new Color(1, 1, 1);
        mBtn[num - 1].gameObject.GetComponent<BtnOver>().enabled = true;
    }
}
