// The start: builds each scene of the app as its scene file would, with the objects, components and wiring
// that ../shared/design.md lists, and registers the resource Prefab/ImgBtn1.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    /// <summary>
    /// Each builder runs when its scene is swapped in, after the previous scene's roots are
    /// cleared, so every load creates fresh objects.
    /// </summary>
    public static void Register()
    {
        Engine.Scenes["Login"] = LoginScene;
        Engine.Scenes["Step"] = StepScene;
        Engine.Scenes["Month"] = MonthScene;
        Engine.Scenes["Day"] = DayScene;
        Engine.Scenes["Download"] = DownloadScene;
        Engine.Scenes["Player"] = PlayerScene;
        Engine.Scenes["Loading"] = LoadingScene;

        var imgBtn = new GameObject("ImgBtn1");
        imgBtn.AddComponent<Image>();
        imgBtn.AddComponent<Button>();
        // The prefab is made as a root like any object, so AddResource takes it out of the roots;
        // otherwise it would be shown, started and cleared with the first scene.
        Engine.AddResource("Prefab/ImgBtn1", imgBtn);
    }

    /// <summary>
    /// With no parent the object stays a scene root. Width sets only the horizontal size and x only
    /// the anchored x, leaving y at 0. An inactive object hides its children from frames and from
    /// Show.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, float width = 0, float x = 0, bool active = true)
    {
        var obj = new GameObject(name);
        // SetParent moves the object out of the roots, where the constructor put it, into the
        // parent's children.
        if (parent != null) obj.transform.SetParent(parent.transform);
        var rect = (RectTransform)obj.transform;
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        rect.anchoredPosition = new Vector2(x, 0);
        obj.SetActive(active);
        return obj;
    }

    /// <summary>
    /// Each component gets an object of its own under the given name. A behaviour's Awake runs
    /// inside AddComponent, before the builders here fill in its fields.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    /// <summary>A button with an image and BtnOver, as the menus' buttons are.</summary>
    static Button Btn(string name, GameObject parent = null)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.AddComponent<Image>();
        button.gameObject.AddComponent<BtnOver>();
        return button;
    }

    /// <summary>
    /// Each scene gets its own Loading root, which starts hidden.
    /// </summary>
    static GameObject LoadingObj() => Obj("Loading", active: false);

    /// <summary>
    /// The alert is built inactive, so it gets no Start or Update until something activates it. Its
    /// text and OK button are its children.
    /// </summary>
    static Alert01 Alert(int key, GameObject loading)
    {
        var alert = Add<Alert01>("Alert");
        alert.key = key;
        alert.loading = loading;
        alert.alertText = Add<Text>("AlertText", alert.gameObject);
        alert.okBtn = Add<Button>("AlertOk", alert.gameObject);
        alert.gameObject.SetActive(false);
        return alert;
    }

    /// <summary>
    /// The backurl values are 0 for Step, 1 for Month and 2 for Day.
    /// </summary>
    static void Footer(int backurl, GameObject loading)
    {
        var footer = Add<FooterBtn>("Footer");
        footer.backurl = backurl;
        footer.loading = loading;
        footer.backBtn = Btn("BackBtn", footer.gameObject);
        footer.exitBtn = Btn("LogoutBtn", footer.gameObject);
    }

    static void LoginScene()
    {
        var login = Add<Login>("Login");
        login.idInputField = Add<InputField>("IdInput");
        login.pwInputField = Add<InputField>("PwInput");
        login.idCheckBoxBtn = Add<Button>("SaveId");
        // The On child of SaveId starts hidden.
        Obj("On", login.idCheckBoxBtn.gameObject, active: false);
        login.loginBtn = Btn("LoginBtn");
        var exit = Add<Button>("ExitBtn");
        // The Button and the ExitBtn share one object, and exitBtn refers back to that Button.
        exit.gameObject.AddComponent<ExitBtn>().exitBtn = exit;
        login.bg = Obj("Bg");
        login.loading = LoadingObj();
        login.alert = Alert(10000, login.loading);
    }

    static void StepScene()
    {
        var step = Add<Step>("Step");
        step.stepBtn1 = Btn("Step1");
        step.stepBtn2 = Btn("Step2");
        step.stepBtn3 = Btn("Step3");
        step.loading = LoadingObj();
        Footer(0, step.loading);
    }

    static void MonthScene()
    {
        var month = Add<Month>("Month");
        month.stepTexts = Obj("StepTexts");
        Obj("Title", month.stepTexts);
        // mBtn[0] is Month1 and mBtn[11] is Month12.
        month.mBtn = Enumerable.Range(1, 12).Select(i => Btn("Month" + i)).ToArray();
        month.loading = LoadingObj();
        Footer(1, month.loading);
    }

    static void DayScene()
    {
        var day = Add<Day>("Day");
        day.title = Obj("Title");
        day.dayBtn = Enumerable.Range(1, 20).Select(i => Btn("Day" + i)).ToArray();
        day.lockIcon = Obj("LockIcon");
        day.downIcon = Obj("DownIcon");
        // LockN and DownN are hidden markers matching DayN by number, under LockIcon and DownIcon
        // respectively.
        for (int i = 1; i <= 20; i++)
        {
            Obj("Lock" + i, day.lockIcon, active: false);
            Obj("Down" + i, day.downIcon, active: false);
        }
        day.loading = LoadingObj();
        day.alert = Alert(10000, day.loading);
        // The confirm dialog shares the Day scene's Loading object and is built hidden, like the
        // alert.
        var confirm = Add<Alert02>("Confirm");
        confirm.alertText = Add<Text>("ConfirmText", confirm.gameObject);
        confirm.okBtn = Add<Button>("ConfirmOk", confirm.gameObject);
        confirm.noBtn = Add<Button>("ConfirmNo", confirm.gameObject);
        confirm.loading = day.loading;
        confirm.gameObject.SetActive(false);
        day.alert2 = confirm;
        Footer(2, day.loading);
    }

    static void DownloadScene()
    {
        var download = Add<Download>("Download");
        download.progressText = Add<Text>("ProgressText");
        // The progress bar starts at width 1000.
        download.progressBar = Obj("ProgressBar", width: 1000);
        // Download's alert uses key 3 and has no Loading object.
        download.alert = Alert(3, null);
    }

    static void PlayerScene()
    {
        // The canvas is 1920 wide, the same base that Canvas.scaleFactor divides the screen width
        // by.
        var canvas = Obj("Canvas", width: 1920);
        canvas.AddComponent<Canvas>();
        var video = Add<Video>("Video", canvas);
        video.videoPlayer = video.gameObject.AddComponent<VideoPlayer>();
        video.videoBox = Obj("VideoBox", canvas);
        video.videoBox.AddComponent<Button>();
        video.videoBox.AddComponent<Image>();
        video.imgBtnSet = Obj("ImgBtnSet", canvas);
        video.playBtnSet = Obj("PlayBtnSet", canvas);
        // PlayBtn starts hidden while StopBtn starts shown.
        Add<Button>("PlayBtn", video.playBtnSet).gameObject.SetActive(false);
        Add<Button>("StopBtn", video.playBtnSet);
        video.playrUI = Obj("PlayerUI", canvas, width: 1600);
        Add<Text>("TimeText", video.playrUI);
        Add<Button>("BarBtn", video.playrUI);
        Add<Button>("ReplayBtn", video.playrUI);
        Obj("BarOn", video.playrUI);
        // BarOff starts 1400 wide at x 104 and Dot at x 52, while BarOn has width 0.
        Obj("BarOff", video.playrUI, width: 1400, x: 104);
        Obj("Dot", video.playrUI, x: 52);
        video.backBtn = Add<Button>("BackBtn", canvas);
        video.loading = LoadingObj();
        video.alert = Alert(10000, video.loading);
    }

    static void LoadingScene()
    {
        var loading = Add<Loading>("Loading");
        // The bar starts 100 wide and, on the next line, 100 high.
        loading.progressBar = Obj("ProgressBar", width: 100);
        ((RectTransform)loading.progressBar.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);
        loading.progressLabel = Add<Text>("ProgressLabel");
    }
}
