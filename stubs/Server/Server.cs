// Stand-in for the app's three web servers (the login and session API, the lesson API and the resource
// server for videos and thumbnails), all on one port. The app reaches it through http_proxy, which sends
// each request here with its original host and path. Users and lessons come from data.json, media from files/.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class Server
{
    static readonly string folder = AppContext.BaseDirectory;
    static readonly JsonNode data = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "data.json")));
    static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
    static readonly Dictionary<string, int> playCounts = new Dictionary<string, int>();
    public static readonly List<string> PlayLog = new List<string>();

    static void Main(string[] args)
    {
        int at = Array.IndexOf(args, "--port");
        int port = at >= 0 ? int.Parse(args[at + 1]) : 8080;
        Start(port);
        Console.WriteLine("server stand-in on port " + port);
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port)
    {
        var listener = new HttpListener();
        listener.Prefixes.Add("http://+:" + port + "/");
        listener.Start();
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                try { Answer(context); }
                catch (Exception e) { Console.WriteLine("server: " + e.Message); }
                context.Response.Close();
            }
        });
        return listener;
    }

    static void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        string path = request.Url.AbsolutePath;
        NameValueCollection query = request.QueryString;
        NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(request.InputStream).ReadToEnd());
        JsonNode reply;
        lock (sessions)
        {
            switch (path)
            {
                case "/api/login_proc.asp": reply = Login(form["id"], form["pwd"]); break;
                case "/api/sessionid_call.asp": reply = SessionId(query["uid"], query["jisa_seq"]); break;
                case "/appinfo/compact/month_list.php": reply = MonthList(int.Parse(form["month"])); break;
                case "/appinfo/compact/list_info.php": reply = ListInfo(form["step"], form["month"]); break;
                case "/appinfo/compact/video_info.php": reply = VideoInfo(form["step"], form["month"], form["day"]); break;
                case "/appinfo/compact/video_play_count.php": reply = PlayCount(form["no"]); break;
                case "/appinfo/compact/login_log.php": reply = LoginLog(form); break;
                default: SendFile(context, path); return;
            }
        }
        Send(context.Response, Encoding.UTF8.GetBytes(reply.ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })), "application/json; charset=utf-8", true);
    }

    static JsonNode User(string id) => data["users"].AsArray().FirstOrDefault(u => (string)u["id"] == id);

    static IEnumerable<JsonNode> Lessons(string step, string month) => data["lessons"].AsArray()
        .Where(l => (step == null || l["step"].ToString() == step) && l["month"].ToString() == month)
        .OrderBy(l => (int)l["day"]);

    static JsonNode Login(string id, string pwd)
    {
        var user = User(id);
        if (user == null || (string)user["pwd"] != pwd)
            return new JsonObject { ["RESULT"] = "FAIL", ["MSG"] = "아이디 또는 비밀번호가 일치하지 않습니다." };
        sessions[id] = Guid.NewGuid().ToString("N");
        var reply = new JsonObject { ["RESULT"] = "OK", ["MSG"] = "로그인 되었습니다.", ["SESSIONID"] = sessions[id] };
        foreach (var key in new[] { "TNAME", "JISA_SEQ", "ADMINYN", "AGE5", "AGE6", "AGE7" }) reply[key] = (string)user[key];
        return reply;
    }

    static JsonNode SessionId(string uid, string jisaSeq)
    {
        var user = User(uid);
        if (user == null || (string)user["JISA_SEQ"] != jisaSeq)
            return new JsonObject { ["RESULT"] = "FAIL", ["MSG"] = "회원 정보가 없습니다." };
        sessions.TryGetValue(uid, out var session);
        return new JsonObject { ["RESULT"] = "OK", ["MSG"] = "", ["SESSIONID"] = session ?? "" };
    }

    static JsonNode MonthList(int month) => new JsonArray(Enumerable.Range(1, 12)
        .Select(m => (JsonNode)(m <= month && Lessons(null, m.ToString()).Any() ? m.ToString() : "0")).ToArray());

    static JsonNode ListInfo(string step, string month) => new JsonArray(Lessons(step, month)
        .Select(l => (JsonNode)new JsonObject { ["STATE"] = (string)l["STATE"], ["FILENAME"] = (string)l["FILENAME"] }).ToArray());

    static JsonNode VideoInfo(string step, string month, string day)
    {
        var lesson = Lessons(step, month).FirstOrDefault(l => l["day"].ToString() == day);
        var reply = new JsonObject();
        if (lesson == null) return reply;
        reply["SEQ"] = (string)lesson["SEQ"];
        for (int i = 0; i < 7; i++)
        {
            reply["SIMG" + (i + 1)] = (string)lesson["SIMG"][i];
            reply["TMOVE" + (i + 1)] = (string)lesson["TMOVE"][i];
        }
        return reply;
    }

    static JsonNode PlayCount(string no)
    {
        playCounts[no] = playCounts.GetValueOrDefault(no) + 1;
        return new JsonObject { ["RESULT"] = "OK", ["COUNT"] = playCounts[no] };
    }

    static JsonNode LoginLog(NameValueCollection form)
    {
        bool known = User(form["UID"]) != null
            && data["lessons"].AsArray().Any(l => (string)l["SEQ"] == form["CON_SEQ"]);
        if (known) PlayLog.Add(string.Join(",", form.AllKeys.Select(k => k + "=" + form[k])));
        return new JsonObject { ["RE"] = known ? "OK" : "FAIL" };
    }

    static void SendFile(HttpListenerContext context, string path)
    {
        string file = path.StartsWith("/contentapp/") ? Path.Combine(folder, "files", path.Substring(12)) : null;
        if (file == null || !File.Exists(file))
        {
            context.Response.StatusCode = 404;
            return;
        }
        string type = file.EndsWith(".png") ? "image/png" : "video/mp4";
        Send(context.Response, File.ReadAllBytes(file), type, context.Request.HttpMethod != "HEAD");
    }

    static void Send(HttpListenerResponse response, byte[] body, string type, bool withBody)
    {
        response.ContentType = type;
        response.ContentLength64 = body.Length;
        if (withBody) response.OutputStream.Write(body, 0, body.Length);
    }
}
