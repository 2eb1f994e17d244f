/*
 * Wires a button to Application.Quit, which has no effect in the Editor.
 */
using UnityEngine;
using UnityEngine.UI;


public class ExitBtn : MonoBehaviour
{
    public Button exitBtn;

    private void Start()
    {
        exitBtn.onClick.AddListener(delegate ()
        {
            Application.Quit();
        });
    }
}
