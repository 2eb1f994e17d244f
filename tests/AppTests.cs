// Drives the app's scripts in the scenes that example/ builds, through the engine stand-in's frame loop,
// against the server stand-in on a free loopback port with the proxy pointed at it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests share static state (AppInfo.Instance, the saved preferences, the engine's current
/// scene, Screen.width), so the assembly attribute runs them one at a time and each test loads its
/// own first scene instead of relying on where the last one stopped.
/// </summary>
public class AppTests
{
    /// <summary>
    /// Holds the clips that tests copy in as already downloaded and the bytes a finished download
    /// is compared against.
    /// </summary>
    static readonly string serverFiles = Path.Combine(AppContext.BaseDirectory, "files");
    /// <summary>
    /// The colour of a month with no lessons; Color has no tolerance in Equals, so this must match
    /// the app's float exactly.
    /// </summary>
    static readonly Color grey = new Color(0.29411766f, 0.29411766f, 0.29411766f);

    static AppTests()
    {
        // A fresh folder per run, set before any preference is read, so prefs.json from an earlier
        // run can't tick SaveId or fill in an id.
        Environment.SetEnvironmentVariable("PLAYER_DATA", Path.Combine(Path.GetTempPath(), "player-data-" + Guid.NewGuid()));
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Server.Start(port);
        var proxy = new WebProxy("http://127.0.0.1:" + port);
        HttpClient.DefaultProxy = proxy;
        WebRequest.DefaultWebProxy = proxy;
        Scenes.Register();
    }

    /// <summary>
    /// Commands run back to back with no frame between them, so anything the app finishes in a
    /// later frame shows only after Frames or Until.
    /// </summary>
    static void Run(params string[] commands)
    {
        foreach (var command in commands) Program.Run(command);
    }

    /// <summary>
    /// The n argument goes straight to Program.Find; the thumbnail test uses it to reach a second
    /// and third object of the same name.
    /// </summary>
    static GameObject Find(string name, int n = 1) => Program.Find(name, n);

    /// <summary>
    /// Gives null rather than throwing when the object is absent, so Until can wait for an alert
    /// that hasn't appeared yet.
    /// </summary>
    static string Text(string name) => Find(name)?.GetComponent<Text>().text;

    static VideoPlayer Player => Find("Video").GetComponent<VideoPlayer>();

    /// <summary>
    /// Checks done before each frame, so a condition already true costs no frame; the 10 ms sleep
    /// gives requests running on pool threads time to finish, and the timeout names the scene it
    /// was stuck in.
    /// </summary>
    static void Until(Func<bool> done, double seconds = 15)
    {
        var clock = Stopwatch.StartNew();
        while (!done())
        {
            Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out in scene " + Engine.SceneName);
            Engine.Frame();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// The condition counts down once per check: for count 2 it sees 2 and 1 (false, one frame
    /// each) and then 0 (true), so exactly two frames run.
    /// </summary>
    static void Frames(int count) => Until(() => count-- <= 0);

    /// <summary>
    /// Two frames after the switch let the new scene set itself up before the caller looks at it.
    /// </summary>
    static void Open(string click, string scene)
    {
        Run("click " + click);
        Until(() => Engine.SceneName == scene);
        Frames(2);
    }

    static void StartLogin()
    {
        Engine.LoadScene("Login");
        Frames(2);
    }

    static void LogIn(string id = "teacher01", string pw = "lesson123", bool saveId = false)
    {
        StartLogin();
        // The SaveId tick carries over to the next Login scene, as
        // RememberId_KeepsTheIdOnlyWhileTicked shows, so it is clicked only when the presence of
        // On differs from the wanted state; a blind click would flip a tick left by an earlier
        // login.
        if ((Find("On") != null) != saveId) Run("click SaveId");
        Run("type IdInput " + id, "type PwInput " + pw);
        Open("LoginBtn", "Step");
    }

    static void OpenDay()
    {
        LogIn();
        Open("Step1", "Month");
        // Month1 turns white once the app has learned which months have lessons; clicking it
        // sooner would hit a closed month.
        Until(() => Find("Month1").GetComponent<Image>().color.Equals(Color.white));
        Open("Month1", "Day");
        // Lock3 appearing shows the day list is in place before any day is clicked.
        Until(() => Find("Lock3") != null);
    }

    static string MoviePath(string file) => Path.Combine(AppInfo.Instance.FILE_PATH, file);

    static void PutMovie(string file)
    {
        Directory.CreateDirectory(AppInfo.Instance.FILE_PATH);
        // Overwrites, so a clip left by an earlier test or run is replaced.
        File.Copy(Path.Combine(serverFiles, file), MoviePath(file), true);
    }

    static void OpenPlayer()
    {
        PutMovie("s1m1d1.mp4");
        OpenDay();
        Open("Day1", "Player");
        // Waits until the clip plays and PlayerUI no longer has an iTween, so clicks land on the
        // settled controls.
        Until(() => Player.isPlaying && Find("PlayerUI").GetComponent<iTween>() == null);
    }

    static void OpenForMissingLesson(string scene)
    {
        // A name with no file behind it, with the scene loaded directly, skipping the steps before
        // it.
        AppInfo.Instance.MyVideoName = "none.mp4";
        Engine.LoadScene(scene);
        Frames(2);
    }

    [Fact]
    public void LogIn_ShowsServerMessageOrOpensStepThroughLoading()
    {
        StartLogin();
        Run("type IdInput teacher01", "type PwInput wrong", "click LoginBtn");
        Until(() => Text("AlertText") == "아이디 또는 비밀번호가 일치하지 않습니다.");
        Run("click AlertOk", "type PwInput lesson123", "click LoginBtn");
        Until(() => Engine.SceneName == "Loading");
        Until(() => Engine.SceneName == "Step");
        Assert.Equal("teacher01", AppInfo.Instance.UserId);
        Assert.Equal("김하늘", AppInfo.Instance.MyName);
        Assert.Equal("12", AppInfo.Instance.JisaSEQ);
        Assert.Equal("0", AppInfo.Instance.AGE6);
        Assert.NotEmpty(AppInfo.Instance.SessionID);
    }

    [Theory]
    [InlineData("", "x", "아이디를 입력해 주세요.")]
    [InlineData("김teacher", "x", "아이디는 한글을 입력할 수 없습니다.")]
    [InlineData("teacher@01", "x", "아이디에 사용 하실 수 없는\n특수문자가 포함되어 있습니다.")]
    [InlineData("teacher01", "", "비밀번호를 입력해 주세요.")]
    [InlineData("teacher01", "비밀", "비밀번호는 한글을 입력할 수 없습니다.")]
    [InlineData("teacher01", "pass.word", "비밀번호에 사용 하실 수 없는\n특수문자가 포함되어 있습니다.")]
    public void LogIn_RefusesBadFieldsBeforeAsking(string id, string pw, string alert)
    {
        StartLogin();
        Find("IdInput").GetComponent<InputField>().text = id;
        Find("PwInput").GetComponent<InputField>().text = pw;
        Run("click LoginBtn");
        // Checked with no frame run and no Loading object made, so each refusal happens within the
        // click itself, before any request is sent.
        Assert.Equal(alert, Text("AlertText"));
        Assert.Null(Find("Loading"));
    }

    [Fact]
    public void RememberId_KeepsTheIdOnlyWhileTicked()
    {
        LogIn(saveId: true);
        StartLogin();
        Assert.Equal("teacher01", Find("IdInput").GetComponent<InputField>().text);
        Assert.NotNull(Find("On"));
        LogIn(saveId: false);
        StartLogin();
        Assert.Equal("", Find("IdInput").GetComponent<InputField>().text);
    }

    [Fact]
    public void Step_ClosedStepIsGreyAndDead_OpenStepOpensMonth()
    {
        LogIn();
        // A closed step is a lighter grey than a closed month; the click is then given three
        // frames to show that the scene stays put.
        Assert.Equal(new Color(0.49019608f, 0.49019608f, 0.49019608f), Find("Step2").GetComponent<Image>().color);
        Run("click Step2");
        Frames(3);
        Assert.Equal("Step", Engine.SceneName);
        Open("Step1", "Month");
        Assert.Equal(1, AppInfo.Instance.StepNum);
    }

    [Fact]
    public void Month_OnlyMonthsWithLessonsOpen_ButAllForAMaster()
    {
        LogIn();
        Open("Step1", "Month");
        Until(() => Find("Month1").GetComponent<Image>().color.Equals(Color.white));
        Assert.Equal(grey, Find("Month2").GetComponent<Image>().color);
        Run("click Month2");
        Frames(3);
        Assert.Equal("Month", Engine.SceneName);
        Open("Month1", "Day");
        Assert.Equal(1, AppInfo.Instance.MonthNum);

        // The master account opens Step2 and Month2, both closed to teacher01.
        LogIn("master01", "admin123");
        Open("Step2", "Month");
        Assert.Equal(Color.white, Find("Month2").GetComponent<Image>().color);
        Open("Month2", "Day");
        Assert.Equal(2, AppInfo.Instance.MonthNum);
    }

    [Fact]
    public void Day_NotReadyAlerts_MissingFileAsksToDownload_PresentFileOpensPlayer()
    {
        PutMovie("s1m1d1.mp4");
        // With s1m1d1 present and s1m1d2 gone, Day1 shows no Down marker and Day2 does.
        File.Delete(MoviePath("s1m1d2.mp4"));
        OpenDay();
        Assert.NotNull(Find("Down2"));
        Assert.Null(Find("Down1"));
        Run("click Day3");
        Assert.Equal("준비중입니다.", Text("AlertText"));
        Run("click AlertOk", "click Day2");
        Until(() => Find("Confirm") != null);
        Assert.Equal("콘텐츠를 다운로드 하시겠습니까?", Text("ConfirmText"));
        Frames(1);
        Run("click ConfirmNo");
        Assert.Null(Find("Confirm"));
        Open("Day1", "Player");
        Assert.Equal(1, AppInfo.Instance.DayNum);
    }

    [Fact]
    public async Task Day_SessionReplacedOrUnreadableAlerts()
    {
        OpenDay();
        // A second login for the same user from outside the app replaces its session, so the next
        // Day1 click must report the login elsewhere.
        using (var client = new HttpClient())
            (await client.PostAsync(AppInfo.Instance.LOGIN_URL, new FormUrlEncodedContent(new Dictionary<string, string> { ["id"] = "teacher01", ["pwd"] = "lesson123" }))).Dispose();
        Run("click Day1");
        Until(() => Find("AlertText") != null);
        Assert.Equal("다른 곳에서 로그인 중입니다. 관리자에게 문의해 주세요.", Text("AlertText"));
        Frames(3);
        Assert.Equal("Day", Engine.SceneName);

        // SESSIONID_URL is swapped by reflection for an address that answers 404 and restored in
        // finally, since AppInfo.Instance outlives this test.
        var sessionUrl = typeof(AppInfo).GetField("SESSIONID_URL");
        object realUrl = sessionUrl.GetValue(AppInfo.Instance);
        sessionUrl.SetValue(AppInfo.Instance, AppInfo.Instance.VIDEO_URL + "none.asp");
        try
        {
            Run("click AlertOk", "click Day1");
            Until(() => Find("AlertText") != null);
        }
        finally { sessionUrl.SetValue(AppInfo.Instance, realUrl); }
        // The stub sets error to "HTTP/1.1 " + 404 + " " + "Not Found", which the app shows after
        // "error: ".
        Assert.Equal("error: HTTP/1.1 404 Not Found", Text("AlertText"));
    }

    [Fact]
    public void Download_SavesTheLessonAndReturnsToDay()
    {
        File.Delete(MoviePath("s1m1d2.mp4"));
        OpenDay();
        Run("click Day2");
        Until(() => Find("Confirm") != null);
        Frames(1);
        Open("ConfirmOk", "Download");
        Until(() => Text("AlertText") == "다운로드가 완료되었습니다.");
        // The saved file must match the served file byte for byte.
        Assert.Equal(File.ReadAllBytes(Path.Combine(serverFiles, "s1m1d2.mp4")), File.ReadAllBytes(MoviePath("s1m1d2.mp4")));
        Assert.Equal("5.03KB / 5.03KB", Text("ProgressText"));
        // A finished download leaves the bar at its full 1000 width.
        Assert.Equal(1000, Find("ProgressBar").GetComponent<RectTransform>().rect.width);
        Open("AlertOk", "Day");
        Assert.Null(Find("Down2"));
    }

    [Fact]
    public void Download_MissingOrFailedFileAlertsAndKeepsNothing()
    {
        OpenForMissingLesson("Download");
        Assert.Equal("파일이 존재하지 않습니다.", Text("AlertText"));

        var download = Find("Download").GetComponent<Download>();
        var downloadSet = typeof(Download).GetMethod("DownloadSet", BindingFlags.Instance | BindingFlags.NonPublic);
        // The private DownloadSet coroutine is started by reflection with a URL the server can't
        // serve, to reach the failure path.
        download.StartCoroutine((IEnumerator)downloadSet.Invoke(download, new object[] { AppInfo.Instance.VIDEO_URL + "none.mp4", "none.mp4" }));
        Until(() => Text("AlertText") == "다운로드에 실패했습니다.");
        // No partial file may be left behind after the failure.
        Assert.False(File.Exists(MoviePath("none.mp4")));
    }

    /// <summary>
    /// With 2 as the second argument, 1023 stays in bytes, 1536 / 1024 gives 1.50 KB, and 3 MB plus
    /// one byte rounds to 3.00 MB.
    /// </summary>
    [Theory]
    [InlineData(1023L, "1023Byte")]
    [InlineData(1536L, "1.50KB")]
    [InlineData(3L * 1024 * 1024 + 1, "3.00MB")]
    public void Download_GetSizeUnits(long bytes, string text)
    {
        var getSize = typeof(Download).GetMethod("GetSize", BindingFlags.Instance | BindingFlags.NonPublic);
        Assert.Equal(text, getSize.Invoke(new Download(), new object[] { bytes, 2 }));
    }

    [Fact]
    public void Play_ThumbnailsLogPausePlayJumpAndEndReturnsToDay()
    {
        OpenPlayer();
        Until(() => Find("ImgBtn1(Clone)", 2) != null);
        // Exactly two thumbnails exist: a second is found and no third.
        Assert.Null(Find("ImgBtn1(Clone)", 3));
        Assert.Equal(160, Find("ImgBtn1(Clone)").GetComponent<Image>().sprite.rect.width);
        Assert.Contains(Server.PlayLog, line => line.Contains("UID=teacher01") && line.Contains("CON_SEQ=1101"));
        // The served clip lasts 8 seconds, which the time text shows as its total.
        Assert.EndsWith(" / 00:08", Text("TimeText"));

        Run("click VideoBox", "click StopBtn");
        Assert.True(Player.isPaused);
        string paused = Text("TimeText");
        // Ten frames pass while paused, and the time text must not move.
        Frames(10);
        Assert.Equal(paused, Text("TimeText"));
        Run("click PlayBtn");
        Assert.True(Player.isPlaying);

        Run("click ImgBtn1(Clone) 2");
        // The second thumbnail jumps to 6 seconds or later, and the rest of the clip then plays
        // out until the app returns to Day.
        Assert.True(Player.time >= 6);
        Until(() => Engine.SceneName == "Day");
    }

    [Fact]
    public void Play_BarSeeksWithinTheBar()
    {
        OpenPlayer();
        // At the default width of 1920, x 964 lands at 4 seconds, half of the 8 second clip, and x
        // 10 at the start.
        Run("mouse 964", "click BarBtn");
        Assert.Equal(4, Player.time, 1);
        Run("mouse 10", "click BarBtn");
        Assert.True(Player.time < 0.1);
        // Screen.width is static, so it goes back to 1920 in finally; at 1280 wide, x 876 lands at
        // 6 seconds.
        Screen.width = 1280;
        try { Run("mouse 876", "click BarBtn"); }
        finally { Screen.width = 1920; }
        Assert.Equal(6, Player.time, 1);
        // An x beyond the bar seeks to the end, and ending the clip opens Day.
        Run("mouse 5000", "click BarBtn");
        Until(() => Engine.SceneName == "Day");
    }

    [Fact]
    public void Play_MissingVideoAlertsAndBackStillLeaves()
    {
        OpenForMissingLesson("Player");
        Assert.Equal("비디오가 존재하지 않습니다.", Text("AlertText"));
        Run("click AlertOk");
        Open("BackBtn", "Day");
    }

    [Fact]
    public void Play_LoopReplaysFromTheStartUntilTurnedOff()
    {
        OpenPlayer();
        Run("click ReplayBtn", "mouse 5000", "click BarBtn");
        // With replay on, reaching the end restarts the clip instead of leaving the scene.
        Until(() => Player.isPlaying && Player.time < 1);
        Assert.Equal("Player", Engine.SceneName);
        Frames(5);
        // The stub's Euler fills only z, so a spinning ReplayBtn shows as a nonzero z, and turning
        // replay off resets it to identity.
        Assert.NotEqual(0, Find("ReplayBtn").transform.rotation.z);
        Run("click ReplayBtn");
        Assert.Equal(Quaternion.identity, Find("ReplayBtn").transform.rotation);
        Run("mouse 5000", "click BarBtn");
        Until(() => Engine.SceneName == "Day");
    }

    [Fact]
    public void Loading_FillsTo100PercentThenOpensTheTarget()
    {
        LogIn();
        string label = null;
        float width = 0;
        Run("click Step1");
        // Samples the label and bar every frame while Loading is shown, so the last values kept
        // are those seen just before Month opened.
        Until(() =>
        {
            if (Engine.SceneName == "Loading" && Find("ProgressLabel") != null)
            {
                label = Text("ProgressLabel");
                width = Find("ProgressBar").GetComponent<RectTransform>().rect.width;
            }
            return Engine.SceneName == "Month";
        });
        Assert.Equal("100%", label);
        Assert.Equal(100, width);
    }

    [Fact]
    public void Footer_BackOpensThePreviousScene_LogoutClearsTheUser()
    {
        LogIn();
        Open("Step1", "Month");
        Open("BackBtn", "Step");
        Open("LogoutBtn", "Login");
        Assert.Equal("", AppInfo.Instance.UserId);
        Assert.Equal("", AppInfo.Instance.MyName);
    }

    [Fact]
    public void ExitBtn_QuitsTheApp()
    {
        StartLogin();
        Run("click ExitBtn");
        Assert.True(Engine.QuitRequested);
        // QuitRequested is static, so it is cleared to keep it from carrying into later tests.
        Engine.QuitRequested = false;
    }

    [Fact]
    public void BtnOver_ScalesUpOnHoverAndBack()
    {
        StartLogin();
        Run("hover LoginBtn");
        // Hovering scales the button to 1.03 and leaving brings it back to 1, compared exactly.
        Assert.Equal(1.03f, Find("LoginBtn").transform.localScale.x);
        Run("leave LoginBtn");
        Assert.Equal(1f, Find("LoginBtn").transform.localScale.x);
    }
}
