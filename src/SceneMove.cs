/*
 * Stores the target scene number in AppInfo, then loads the shared loading scene instead of the
 * target scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneMove{
    public void Change(int _sceneNum, GameObject _loading){
        AppInfo.Instance.SetSceneName = _sceneNum;
        SceneManager.LoadScene(AppInfo.Instance.LoadingSceneName);
    }
}
