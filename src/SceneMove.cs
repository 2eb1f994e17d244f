using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneMove{
    public void Change(int _sceneNum, GameObject _loading){
        // Stores the target scene, then always loads the loading scene instead.
        AppInfo.Instence.SetSceneName = (int)_sceneNum;
        SceneManager.LoadScene(AppInfo.Instence.LoadingSceneName);
    }
}
