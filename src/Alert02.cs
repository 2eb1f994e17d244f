/*
 * Yes/no popup: Open shows the message; Yes passes sceneDown, the Download scene index, to
 * SceneMove.Change with the loading object, and No just hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class Alert02 : MonoBehaviour
{
    public Text alertText;
    public Button okBtn, noBtn;

    public GameObject loading;

    private SceneMove sceneMove;

    private void Start()
    {
        sceneMove = new SceneMove();

        okBtn.onClick.AddListener(delegate ()
        {

            sceneMove.Change(AppInfo.Instance.sceneDown, loading);

        });

        noBtn.onClick.AddListener(delegate ()
        {
            gameObject.SetActive(false);
        });
    }

    public void Open(string _str)
    {
        alertText.text = _str;
        gameObject.SetActive(true);
    }
}
