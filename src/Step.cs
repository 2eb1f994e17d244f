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

        if (AppInfo.Instence.Master != "Y" && AppInfo.Instence.AGE5 == "0")
        {
            stepBtn1.gameObject.GetComponent<Image>().color = new Color(0.49019608f, 0.49019608f, 0.49019608f);
        }
        else
        {            
            stepBtn1.onClick.AddListener(delegate ()
            {
                AppInfo.Instence.StepNum = 1;
                NextMove();
            });            
        }
            

        if (AppInfo.Instence.Master != "Y" && AppInfo.Instence.AGE6 == "0")
        {
            stepBtn2.gameObject.GetComponent<Image>().color = new Color(0.49019608f, 0.49019608f, 0.49019608f);  
        }
        else
        {
            stepBtn2.onClick.AddListener(delegate ()
            {
                AppInfo.Instence.StepNum = 2;
                NextMove();
            });
        }
            

        if (AppInfo.Instence.Master != "Y" && AppInfo.Instence.AGE7 == "0")
        {
            stepBtn3.gameObject.GetComponent<Image>().color = new Color(0.49019608f, 0.49019608f, 0.49019608f);
        }
        else
        {
            stepBtn3.onClick.AddListener(delegate ()
            {
                AppInfo.Instence.StepNum = 3;
                NextMove();
            });
        }
            
    }
    void NextMove()
    {
        sceneMove.Change(AppInfo.Instence.sceneMonth, loading);
    }

}
