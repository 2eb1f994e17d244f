/*
 * Plays a local video file with a custom timeline, play/pause, loop and hideable controls, plus
 * image buttons that jump to set times. Start checks that the file exists, then runs a chain of
 * server posts in order. The info reply builds the jump buttons and stores the content sequence,
 * its callback posts a count, that callback posts a play log, and only an "OK" reply to the log
 * starts PlayVideo. PlayVideo prepares the player and sets isLoadComplete, which the UI toggle and
 * seek handlers require. Update moves the progress bar each frame and, once paused at the end,
 * either replays or returns to the day scene through VideoBack.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Video;


/// <summary>
/// Callback type handed to ConnectManager.SendData; each handler in Video receives the response
/// text as a string.
/// </summary>
public delegate void resultFunction(string _result);

public class Video : MonoBehaviour
{
    public VideoPlayer videoPlayer;

    public GameObject videoBox;
    public GameObject imgBtnSet;
    public GameObject playBtnSet;
    public GameObject playrUI;

    public Button backBtn;

    public GameObject loading;
    public Alert01 alert;

    private ConnectManager connect;
    private SceneMove sceneMove;

    private RectTransform rectTimerBarBg;
    private RectTransform rectTimeBarLine;
    private RectTransform rectTimerDot;
    private RectTransform rectLoopBtn;
    private RectTransform rectVideoBox;
    private RectTransform rectPlayrUI;

    private GameObject timerBarLine;
    private GameObject timerBarBg;
    private GameObject timerDot;

    private Button timerBtn;
    private Button playBtn;
    private Button pauseBtn;
    private Button loopBtn;

    private Text currentLabel;

    private Image videoBoxBg;

    /// <summary>
    /// Left offset of the timeline bar inside the player UI, in canvas units; VideoClickJump
    /// subtracts it to get a click position relative to the bar.
    /// </summary>
    private readonly float timerBGX = 104f;
    /// <summary>
    /// Starting x of the progress dot; Update adds the played fraction of the bar width to it.
    /// </summary>
    private readonly float timerDotFirstX = 52f;
    private readonly float UIOpenFirstTime = 2;
    private float UIOpenTime;

    private int imgBtnTotalNum = 7;
    private int[,] imgBtnTime = new int[12, 8];
    private int[,] imgBtnUrl = new int[12, 8];

    private bool isBackBtn = false;    
    /// <summary>
    /// Set only in PlayVideo once the player is prepared; UIOpen, VideoStop, VideoClickJump and
    /// VideoJump do nothing until then.
    /// </summary>
    private bool isLoadComplete = false;
    /// <summary>
    /// While true, Update stops moving the timeline and stops checking for the end; VideoPlay
    /// clears it.
    /// </summary>
    private bool isPlayComplete = false;
    /// <summary>
    /// True while a show/hide tween runs, so UIOpen ignores clicks until UIMotionComplete resets
    /// it.
    /// </summary>
    private bool isUIOpenMotion = false;
    /// <summary>
    /// Starts true, so the UIOpen call in PlayVideo hides the controls when playback begins.
    /// </summary>
    private bool isUIOpen = true;
    private bool isLoop = false;
    private string filePath = "";

    private string totalTimeM = "00";
    private string totalTimeS = "00";

    void Start()
    {
        sceneMove = new SceneMove();
        connect = new ConnectManager();

        // Child lookups by name return null if a name does not match, and the GetComponent calls
        // on those results would then throw.
        this.currentLabel = playrUI.transform.Find("TimeText").gameObject.GetComponent<Text>();
        this.timerBtn = playrUI.transform.Find("BarBtn").gameObject.GetComponent<Button>();
        this.loopBtn = playrUI.transform.Find("ReplayBtn").gameObject.GetComponent<Button>();
        this.playBtn = playBtnSet.transform.Find("PlayBtn").gameObject.GetComponent<Button>();
        this.pauseBtn = playBtnSet.transform.Find("StopBtn").gameObject.GetComponent<Button>();
        this.timerBarLine = playrUI.transform.Find("BarOn").gameObject;
        this.timerBarBg = playrUI.transform.Find("BarOff").gameObject;
        this.timerDot = playrUI.transform.Find("Dot").gameObject;

        this.rectTimerBarBg = this.timerBarBg.GetComponent<RectTransform>();
        this.rectTimeBarLine = this.timerBarLine.GetComponent<RectTransform>();
        this.rectTimerDot = this.timerDot.GetComponent<RectTransform>();
        this.rectVideoBox = this.videoBox.gameObject.GetComponent<RectTransform>();
        this.rectLoopBtn = this.loopBtn.gameObject.GetComponent<RectTransform>();
        this.rectPlayrUI = this.playrUI.gameObject.GetComponent<RectTransform>();

        this.videoBoxBg = this.videoBox.gameObject.GetComponent<Image>();

        this.videoBox.GetComponent<Button>().onClick.AddListener(UIOpen);
        this.playBtn.onClick.AddListener(VideoPlay);
        this.pauseBtn.onClick.AddListener(VideoPause);
        this.backBtn.onClick.AddListener(VideoBack);
        this.timerBtn.onClick.AddListener(VideoClickJump);
        this.loopBtn.onClick.AddListener(VideoLoop);

        // The file is read from local storage; only the jump-button images come from the network.
        this.filePath = AppInfo.Instance.FILE_PATH + "/" + AppInfo.Instance.MyVideoName;

        // With no file, the alert is shown and the server chain never starts, so isLoadComplete
        // stays false and the seek and toggle handlers stay inert.
        if (!File.Exists(this.filePath))
        {
            this.alert.Open("비디오가 존재하지 않습니다.");
            return;
        }

        WWWForm wf = new WWWForm();
        wf.AddField("step" , AppInfo.Instance.StepNum);
        wf.AddField("month" , AppInfo.Instance.MonthNum);
        wf.AddField("day" , AppInfo.Instance.DayNum);

        resultFunction rf = VideoSet;

        // First request of the chain; VideoSet runs with the reply.
        this.StartCoroutine(this.connect.SendData(AppInfo.Instance.INFO_URL , "post", wf , null , false , rf));

    }


    void OnDestroy(){
        this.sceneMove = null;
        this.connect = null;
        this.currentLabel = null;
        this.timerBtn = null;
        this.loopBtn = null;
        this.playBtn = null;
        this.pauseBtn = null;
        this.timerBarLine = null;
        this.timerBarBg = null;
        this.timerDot = null;
        this.rectTimerBarBg = null;
        this.rectTimeBarLine = null;
        this.rectTimerDot = null;
        this.rectVideoBox = null;
        this.rectLoopBtn = null;
        this.rectPlayrUI = null;
        this.videoBoxBg = null;


        // Stopping the coroutines keeps pending requests from calling back into this destroyed
        // object.
        StopAllCoroutines();

        int imgBtnCnt = this.imgBtnSet.transform.childCount;

        // Clears the sprite on every child of the button row, including the buttons VideoSet
        // created.
        for (int i = 0; i < imgBtnCnt; i++)
        {
            this.imgBtnSet.transform.GetChild(i).GetComponent<Image>().sprite = null;
        }
    }


    void Update()
    {
        // The timeline only advances while the prepared video is actually playing.
        if (this.videoPlayer.isPlaying && this.videoPlayer.isPrepared && !isPlayComplete)
        {
            // For example, with a bar width of 1000, time 30 s and length 120 s, the ratio is 0.25
            // and the dot x is 52 + 250 = 302.
            float ratio = (float)videoPlayer.time / (float)videoPlayer.length;

            float x = timerDotFirstX + this.rectTimerBarBg.rect.width * ratio;

            Vector2 dotAnchoredPos = this.rectTimerDot.anchoredPosition;
            dotAnchoredPos.x = x;

            // Splits the elapsed seconds into minutes and seconds, padding each to two digits;
            // 75.4 s gives "01:15".
            float time = Mathf.Floor((float)this.videoPlayer.time / 60f);
            float sec = Mathf.Floor((float)this.videoPlayer.time % 60f);
            string currentTimeM;
            string currentTimeS;

            if (time < 10)
            {
                currentTimeM = "0" + time.ToString();
            }
            else
            {
                currentTimeM = time.ToString();
            }

            if (sec < 10)
            {
                currentTimeS = "0" + sec.ToString();
            }
            else
            {
                currentTimeS = sec.ToString();
            }

            this.currentLabel.text = currentTimeM + ":" + currentTimeS + " / " + totalTimeM + ":" + totalTimeS;

            float timeBarWidth = this.rectTimerBarBg.rect.width * ratio;

            this.rectTimeBarLine.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, timeBarWidth);


            this.rectTimerDot.anchoredPosition = dotAnchoredPos;

        }


        if (this.videoPlayer.isPaused && this.videoPlayer.isPrepared && !isPlayComplete)
        {
            // The three comparisons also accept times near the end, so floating-point drift still
            // counts as finished; with a length of 120.0 and a time of 119.6, floor gives 119 and
            // 120, which differ, but round gives 120 for both.
            if (this.videoPlayer.time == this.videoPlayer.length || Math.Floor((float)this.videoPlayer.time) == Math.Floor((float)this.videoPlayer.length) || Math.Round((float)this.videoPlayer.time) == Math.Round((float)this.videoPlayer.length))
            {

                Vector2 dotAnchoredPos = this.rectTimerDot.anchoredPosition;

                // Puts the dot at the bar's right end, measured from the bar's anchored x minus
                // the dot's start offset.
                dotAnchoredPos.x = this.rectTimerBarBg.rect.width + this.rectTimerBarBg.anchoredPosition.x - timerDotFirstX;

                this.rectTimerDot.anchoredPosition = dotAnchoredPos;

                this.rectTimeBarLine.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, this.rectTimerBarBg.rect.width);


                if (!isLoop)
                {
                    isPlayComplete = true;
                    playBtn.gameObject.SetActive(true);
                    pauseBtn.gameObject.SetActive(false);

                    // Without looping, finishing playback leaves the scene.
                    VideoBack();
                }
                else
                {
                    // isPlayComplete stays false here, so this check repeats each frame until the
                    // player leaves the paused state.
                    this.videoPlayer.Play();
                }

                Debug.Log("Complete");
            }
        }
    }

    private void VideoSet(string _result)
    {
        
        // VideoSet reads SIMG1..SIMG7 for image names and TMOVE1..TMOVE7 for jump times, and reads
        // SEQ as the content sequence.
        JSONObject jsonObj = new JSONObject(_result);

        for (int i = 0; i < imgBtnTotalNum; i++)
        {
            // x is declared inside the loop, so each click lambda captures its own index.
            int x = i + 1;

            // ToString on the JSON values keeps their quotes, so the quotes are stripped.
            string imgBtn = jsonObj["SIMG" + x].ToString().Replace("\"", "");
            string imgTime = jsonObj["TMOVE" + x].ToString().Replace("\"", "");

            // An entry is skipped when its time is empty or the literal text "null".
            if (jsonObj["SIMG" + x] != null && imgTime != "" && imgTime != "null")
            {
                GameObject imgBtnObj = Instantiate(Resources.Load("Prefab/ImgBtn1") as GameObject);

                imgBtnObj.transform.SetParent(this.imgBtnSet.transform , false);

                Image btnImg = imgBtnObj.transform.GetComponent<Image>();
                // The button stays hidden until LoadImg downloads its image; if the download fails
                // it stays hidden.
                btnImg.gameObject.SetActive(false);

                StartCoroutine(LoadImg(AppInfo.Instance.IMAGE_URL + imgBtn, btnImg));

                imgBtnObj.transform.GetComponent<Button>().onClick.AddListener(
                    () => {
                        // The time is parsed again from the JSON on every click, as whole seconds;
                        // a value that is not an integer makes int.Parse throw.
                        int imgTimeX = int.Parse(jsonObj["TMOVE" + x].ToString().Replace("\"", ""));
                        VideoJump(imgTimeX);
                    }
                );

            }
            
        }

        // Stored before the next post because VideoCountComplete sends it as CON_SEQ.
        AppInfo.Instance.VideoSEQ = jsonObj["SEQ"].ToString().Replace("\"", "");

        WWWForm wf = new WWWForm();
        wf.AddField("no", "0");

        resultFunction rf = VideoCountComplete;

        // Second request of the chain; its reply is ignored, and its arrival triggers the play-log
        // post.
        this.StartCoroutine(this.connect.SendData(AppInfo.Instance.VIDEO_COUNT_URL, "post", wf, null, false, rf));

    }


    private void VideoCountComplete(string _result)
    {

        string device;

        // Handheld devices report "M"; desktops and every other device type report "P".
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            device = "P";
        }else if(SystemInfo.deviceType == DeviceType.Handheld){
            device = "M";
        }else{
            device = "P";
        }

        WWWForm wf = new WWWForm();
        wf.AddField("JISA_SEQ", AppInfo.Instance.JisaSEQ);
        wf.AddField("UID", AppInfo.Instance.UserId);
        wf.AddField("CON_SEQ", AppInfo.Instance.VideoSEQ);
        wf.AddField("AGE5", AppInfo.Instance.AGE5);
        wf.AddField("AGE6", AppInfo.Instance.AGE6);
        wf.AddField("AGE7", AppInfo.Instance.AGE7);
        wf.AddField("EVENT_TYPE", device);

        resultFunction rf = VideoLogSave;

        this.StartCoroutine(this.connect.SendData(AppInfo.Instance.VIDEO_PLAY_CK_URL, "post", wf, null, false, rf));

    }

    private void VideoLogSave(string _result)
    {
        JSONObject jsonObj = new JSONObject(_result);

        // The null-conditional keeps a missing RE key from throwing; any reply other than "OK"
        // leaves the video unplayed.
        if (jsonObj["RE"]?.ToString().Replace("\"", "") == "OK") {
            StartCoroutine(PlayVideo(this.filePath));
        }
    }

    private void VideoPlay()
    {
        if (!this.videoPlayer.isPlaying)
        {
            // Clearing the flag lets Update resume moving the timeline after a finished playback.
            if (isPlayComplete)
            {
                isPlayComplete = false;
            }

            this.videoPlayer.Play();

            this.playBtn.gameObject.SetActive(false);
            this.pauseBtn.gameObject.SetActive(true);

        }
    }

    private void VideoPause()
    {
        if (this.videoPlayer.isPlaying)
        {
            this.videoPlayer.Pause();

            this.playBtn.gameObject.SetActive(true);
            this.pauseBtn.gameObject.SetActive(false);
        }
    }

    private void VideoStop()
    {
        if (!isLoadComplete) {
            return;
        }

        if (this.videoPlayer.isPlaying)
        {
            this.videoPlayer.Stop();
        }
    }

    private void VideoClickJump()
    {
        if (!isLoadComplete){
            return;
        }

        if (!this.videoPlayer.isPlaying){
            return;
        }

        // Gives the click's x relative to the bar's left edge in canvas units, taking the player UI as
        // centred on screen. For example, screen 1920 at scale 1, UI 1600 and mouse 904 give
        // 904 - 160 - 104 = 640; screen 1280 at scale 2/3 and mouse 602.7 give the same.
        float scale = this.rectPlayrUI.GetComponentInParent<Canvas>().scaleFactor;
        // Clamps the click to the bar, so a click left of the bar seeks to 0 and a click right of
        // it seeks to the end.
        float clickX = Input.mousePosition.x / scale - (Screen.width / scale - this.rectPlayrUI.rect.width) / 2 - this.timerBGX;
        
        if(clickX < 0){

            clickX = 0;

        }else if(clickX > this.rectTimerBarBg.rect.width){

            clickX = this.rectTimerBarBg.rect.width;

        }

        // Converts the position to a fraction of the bar and then to seconds; 640 on a 1280-wide
        // bar with a 120 s video seeks to 60 s.
        clickX = clickX / this.rectTimerBarBg.rect.width;

        float timeX = (float)this.videoPlayer.length * clickX;

        VideoJump(timeX);
    }

    private void VideoJump(float _time)
    {
        if (!isLoadComplete){
            return;
        }

        // Seeking only works while playing, so clicks on the bar or the image buttons do nothing
        // while paused.
        if (!this.videoPlayer.isPlaying){
            return;
        }

        this.videoPlayer.time = _time;
    }

    private void VideoLoop(){
        if(isLoop){
            isLoop = false;
            // Stopping the tween would leave the button at a partial angle, so its rotation is
            // reset to identity.
            iTween.Stop(this.loopBtn.gameObject);
            this.rectLoopBtn.rotation = Quaternion.identity;
        }else{
            isLoop = true;
            // Spins the loop button to 181 degrees over 1.5 s, repeating for as long as looping is
            // on.
            iTween.RotateTo(this.loopBtn.gameObject, iTween.Hash("z", 181, "time", 1.5f, "easeType", iTween.EaseType.linear, "loopType", iTween.LoopType.loop));
        }
    }

    private void VideoBack()
    {
        // The guard lets leaving happen only once, even if the back button and the end-of-video
        // check both call this.
        if (isBackBtn)
        {
            return;
        }

        // Removing the listeners keeps further clicks from acting while the scene change is in
        // progress.
        this.playBtn.onClick.RemoveAllListeners();
        this.pauseBtn.onClick.RemoveAllListeners();
        this.backBtn.onClick.RemoveAllListeners();
        this.timerBtn.onClick.RemoveAllListeners();
        this.loopBtn.onClick.RemoveAllListeners();

        this.videoPlayer.Stop();
        isBackBtn = true;

        this.sceneMove.Change(AppInfo.Instance.sceneDay, this.loading);
    }

    //UI 열기 닫기
    private void UIOpen()
    {
        if (!isLoadComplete) {
            return;
        }

        if (isUIOpenMotion)
        {
            return;
        }

        if (!isUIOpen)
        {
            isUIOpen = true;
            this.UIOpenTime = 0;

            // Slides the back button, image row and player bar into view and darkens the video
            // background; the player bar tween reports completion to UIMotionComplete on this
            // object.
            iTween.MoveTo(this.backBtn.gameObject, iTween.Hash("y", 0, "time", 1.2f, "islocal" , true));
            iTween.MoveTo(this.imgBtnSet, iTween.Hash("y", 35, "time", 1.2f, "islocal", true));
            iTween.MoveTo(this.playrUI, iTween.Hash("y", -107, "time", 1.2f, "islocal", true, "oncomplete", "UIMotionComplete", "oncompletetarget", this.gameObject));

            this.videoBoxBg.color = new Color(0, 0, 0, 0.7f);
            this.playBtnSet.SetActive(true);

        }else{
            isUIOpen = false;
            this.UIOpenTime = UIOpenFirstTime;

            // Slides the same elements off screen, clears the background tint and hides the
            // play/pause buttons.
            iTween.MoveTo(this.backBtn.gameObject, iTween.Hash("y", 96 , "time", 1.2f, "islocal", true));
            iTween.MoveTo(this.imgBtnSet, iTween.Hash("y", -300, "time", 1.2f, "islocal", true));
            iTween.MoveTo(this.playrUI, iTween.Hash("y", -247, "time", 1.2f, "islocal", true, "oncomplete", "UIMotionComplete", "oncompletetarget", this.gameObject));

            this.videoBoxBg.color = new Color(0, 0, 0, 0.0f);
            this.playBtnSet.SetActive(false);
        }

        isUIOpenMotion = true;
    }

    private void UIMotionComplete(){
        isUIOpenMotion = false;
    }

    IEnumerator LoadImg(string _url , Image _img)
    {
        UnityWebRequest wr = new UnityWebRequest(_url);
        // The true argument keeps the downloaded texture readable.
        DownloadHandlerTexture texDl = new DownloadHandlerTexture(true);
        wr.downloadHandler = texDl;

        yield return wr.SendWebRequest();


        if(!wr.isNetworkError&&!wr.isHttpError){
            Texture2D tex = texDl.texture;
            // The sprite covers the whole texture, with its pivot at the bottom-left corner and 1
            // pixel per unit.
            _img.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero, 1f);
            _img.color = new Color(1, 1, 1, 1);
            _img.gameObject.SetActive(true);
        }

        // The request is disposed whether or not the download succeeded.
        wr.Dispose();

    }






    IEnumerator PlayVideo(string _path)
    {
        videoPlayer.playOnAwake = true;
        videoPlayer.source = VideoSource.Url;
        videoPlayer.url = _path;

        // The player is polled once a second until it is prepared, so playback can start up to a
        // second after it becomes ready.
        videoPlayer.Prepare();

        WaitForSeconds waitTime = new WaitForSeconds(1);
        while (!videoPlayer.isPrepared)
        {
            yield return waitTime;
        }

        this.isPlayComplete = false;
        this.isLoadComplete = true;
        videoPlayer.Play();

        // isUIOpen starts true, so this call hides the controls; isLoadComplete is set first
        // because UIOpen returns early without it.
        this.UIOpen();

        // The total time is formatted the same way as the elapsed time in Update, for example 185
        // s gives "03:05".
        float totalMinutes = Mathf.Floor((float)videoPlayer.length / 60f);
        float totalSeconds = Mathf.Floor((float)videoPlayer.length % 60f);

        if (totalMinutes < 10)
        {
            this.totalTimeM = "0" + totalMinutes.ToString();
        }
        else
        {
            this.totalTimeM = totalMinutes.ToString();
        }

        if (totalSeconds < 10)
        {
            this.totalTimeS = "0" + totalSeconds.ToString();
        }
        else
        {
            this.totalTimeS = totalSeconds.ToString();
        }

        this.currentLabel.text = "00:00" + " / " + totalTimeM + ":" + totalTimeS;

        // The coroutine waits one frame at a time until playback stops, then ends.
        while (this.videoPlayer.isPlaying)
        {
            yield return null;
        }
    }

}
