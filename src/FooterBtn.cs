/*
 * Footer navigation: Back changes to the scene index in backurl, and Exit clears the stored user
 * id and name before going to the login scene; both pass the loading object along.
 */
using UnityEngine;
using UnityEngine.UI;

public class FooterBtn : MonoBehaviour
{
    public Button backBtn;
    public Button exitBtn;

    public GameObject loading;

    public int backurl;

    private SceneMove sceneMove;

    // Start is called before the first frame update
    void Start()
    {
        sceneMove = new SceneMove();

        backBtn.onClick.AddListener(delegate ()
        {
            sceneMove.Change(backurl, loading);
        });

        exitBtn.onClick.AddListener(delegate ()
        {
            AppInfo.Instance.UserId = "";
            AppInfo.Instance.MyName = "";
            sceneMove.Change(AppInfo.Instance.sceneLogin, loading);
        });
    }
}
