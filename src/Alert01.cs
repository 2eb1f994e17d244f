/*
 * Single-button message popup: Open sets the text and shows the object, and the OK listener added
 * in Start either closes it or changes scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class Alert01 : MonoBehaviour
{
    public int key = 10000;
    public Text alertText;
    public Button okBtn;

    public GameObject loading;

    private SceneMove sceneMove;

    private void Start()
    {
        sceneMove = new SceneMove();

        okBtn.onClick.AddListener(delegate ()
        {
            // 10000 means close only; any other key is passed to SceneMove.Change as the target
            // scene index.
            if(key == 10000)
            {
                gameObject.SetActive(false);
            }
            else
            {
                sceneMove.Change(key, loading);
            }
            
        });
    }

    public void Open(string _str)
    {
        alertText.text = _str;
        gameObject.SetActive(true);
    }
}
