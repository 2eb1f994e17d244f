using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Loading : MonoBehaviour
{
    public GameObject progressBar;
    public Text progressLabel;

    private RectTransform rectProgressBar;
    private float fullProgressBarSize;

    /// <summary>
    /// The target scene is read from AppInfo.GetSceneName, so SetSceneName must be assigned before
    /// this scene loads.
    /// </summary>
    private void Start()
    {
        rectProgressBar = progressBar.gameObject.GetComponent<RectTransform>();
        fullProgressBarSize = rectProgressBar.rect.width;

        rectProgressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);

        // 비동기 씬 로딩
        StartCoroutine(LoadScene());
    }

    IEnumerator LoadScene()
    {
        // Waits one frame so the empty bar is drawn before loading begins.
        yield return null;

        // Scene을 비동기방식으로 처리, 불러올 Scene은 AppInfo.Instance.GetSceneName
        AsyncOperation oper = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(AppInfo.Instance.GetSceneName);

        // 로딩이 완료가 되어도 씬을 활성화 하지 않음
        // allowSceneActivation을 flase로 하지 않으면 로딩이 끝나자마자 바로 씬 전환이 일어난다
        oper.allowSceneActivation = false;
        

        // 로딩 시간에 변화를 주기 위한 타이머
        float timer = 0.0f;

        while (!oper.isDone)
        {
            yield return null;
            timer += Time.deltaTime;

            // 로딩된 total 진행률이 0.9f 이상이면 로딩이 완료된다
            if (oper.progress >= 0.9f)
            {
                // 위에서 설정했던 allowSceneActivation을 true로 바꿔주면 될 때까지 기다리던 씬이 이제 준비되어
                // 전환을 막고 있던 부분이 풀리고 씬이 교체됩니다
                rectProgressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fullProgressBarSize);
                progressLabel.text = "100%";
                // Assigned again on every frame until isDone turns true after activation.
                oper.allowSceneActivation = true;

            }
            else
            {
                // While activation is held, progress stops at 0.9, so this branch shows at most
                // 90%.
                float progress = oper.progress * 100f;
                float barSize = fullProgressBarSize * oper.progress;
                rectProgressBar.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, barSize);

                int percent = Mathf.RoundToInt(progress);
                progressLabel.text = percent.ToString() + "%";
            }
        }
    }
}
