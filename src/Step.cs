/*
 * Step selection screen: each of the three buttons sets StepNum to 1, 2 or 3 and goes to the month
 * scene. A button is greyed and gets no listener when the user is not an admin (Master "Y") and
 * its AGE5, AGE6 or AGE7 flag is "0".
 */
using UnityEngine;
using UnityEngine.UI;


public class Step : MonoBehaviour
{
    public Button stepBtn1, stepBtn2, stepBtn3;

    public GameObject loading;

    private SceneMove sceneMove;


    // Start is called before the first frame update
    void Start()
    {
        sceneMove = new SceneMove();

        // Master "Y" bypasses the age flags; any AGE value other than "0" enables the button.
        if (AppInfo.Instance.Master != "Y" && AppInfo.Instance.AGE5 == "0")
        {
            stepBtn1.gameObject.GetComponent<Image>().color = new Color(0.49019608f, 0.49019608f, 0.49019608f);
        }
        else
        {            
            stepBtn1.onClick.AddListener(delegate ()
            {
                AppInfo.Instance.StepNum = 1;
                NextMove();
            });            
        }
            

        if (AppInfo.Instance.Master != "Y" && AppInfo.Instance.AGE6 == "0")
        {
            stepBtn2.gameObject.GetComponent<Image>().color = new Color(0.49019608f, 0.49019608f, 0.49019608f);  
        }
        else
        {
            stepBtn2.onClick.AddListener(delegate ()
            {
                AppInfo.Instance.StepNum = 2;
                NextMove();
            });
        }
            

        if (AppInfo.Instance.Master != "Y" && AppInfo.Instance.AGE7 == "0")
        {
            stepBtn3.gameObject.GetComponent<Image>().color = new Color(0.49019608f, 0.49019608f, 0.49019608f);
        }
        else
        {
            stepBtn3.onClick.AddListener(delegate ()
            {
                AppInfo.Instance.StepNum = 3;
                NextMove();
            });
        }
            
    }
    /// <summary>
    /// StepNum is already set by the clicked listener, so Month and Day read the chosen step.
    /// </summary>
    void NextMove()
    {
        sceneMove.Change(AppInfo.Instance.sceneMonth, loading);
    }

}
