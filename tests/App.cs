// The tests' one helper: runs the app as the host example joins it (start layout, frames, clicks by name),
// with the backend stand-in started in this process on a free port and a fresh data folder.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class App
{
    static WebApplication _server;
    static readonly string Data = Directory.CreateTempSubdirectory().FullName;

    // Resets the scene, the app's singletons and statics, the data folder and the server, then loads the start layout.
    public static void Start(string openId = null, string webcam = null, bool server = true)
    {
        StopServer();
        if (server) StartServer();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Data);
        Environment.SetEnvironmentVariable("WECHAT_OPENID", openId);
        Environment.SetEnvironmentVariable("WEBCAM_IMAGE", webcam);
        Directory.Delete(Data, true);
        Directory.CreateDirectory(Data);
        DG.Tweening.DOTween.KillAll(false);
        Player.Reset();
        com.pridarel.pictureliteracy.MainActivity.answerPaid = false;
        foreach (FieldInfo f in typeof(AppMain).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
            if (f.IsLiteral || f.IsInitOnly || f.FieldType == typeof(string) || f.FieldType.IsPrimitive && f.FieldType != typeof(bool)) continue;
            else if (f.GetValue(null) is IDictionary d) d.Clear();
            else f.SetValue(null, f.FieldType == typeof(bool) ? false : null);
        Player.LoadScene("Scenes/Main");
        Frames(2);
    }

    public static void StartServer()
    {
        _server = BackendServer.Start("http://127.0.0.1:0");
        Environment.SetEnvironmentVariable("SERVER_URL", _server.Urls.First());
    }

    public static void StopServer()
    {
        _server?.StopAsync().Wait();
        _server = null;
    }

    // Start, accept the terms, wait for the downloads, Start: the home screen.
    public static void Home(string openId = null)
    {
        Start(openId);
        Click("btnAccept");
        Until(() => Active("btnStart"));
        Click("btnStart");
        Frames(5);
    }

    // Runs frames at a real pace, so that answers from other threads arrive, until the condition holds.
    public static void Until(Func<bool> done, float seconds = 15)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!done())
        {
            Assert.True(DateTime.Now < end, "timed out");
            Player.RunFrame();
            Thread.Sleep(2);
        }
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Player.RunFrame();
            Thread.Sleep(2);
        }
    }

    // The gate's answer button that shows the product (right) or another number.
    public static string Answer(bool right)
    {
        Match m = Regex.Match(Text("txtQuestion"), @"(\d) x (\d)");
        string product = (int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value)).ToString();
        return new[] { "btn_0", "btn_1", "btn_2" }.First(b => Text(b + "/Text") == product == right);
    }

    // How many running tweens move t (the DOTween stand-in keeps them in one list).
    public static int Tweens(Transform t)
    {
        FieldInfo target = typeof(DG.Tweening.Tween).GetField("target", BindingFlags.NonPublic | BindingFlags.Instance);
        var running = (IEnumerable)typeof(DG.Tweening.DOTween).GetField("running", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        return running.Cast<object>().Count(w => target.GetValue(w) == (object)t);
    }

    // Answers the open gate rightly and waits for settings.
    public static void PassGate()
    {
        Click(Answer(true));
        Until(() => Active("SettingUI(Clone)"));
    }

    // The settings screen from the home, through the parental gate.
    public static void Settings()
    {
        Click("btnSetting");
        PassGate();
    }

    // WeChat sign-in from the settings screen.
    public static void SignIn()
    {
        Click("btnLogin");
        Click("btnWechatLogin");
        Until(() => UsersManager.Instance.IsUserInfoLoaded && Text("vipContent/nameText") != "");
    }

    public static GameObject Find(string name) => Player.FindActive(name);

    public static bool Active(string name) => Find(name) != null;

    public static string Text(string name) => Find(name).GetComponent<Text>().text;

    public static void Type(string name, string text) => Find(name).GetComponent<InputField>().text = text;

    public static void Toggle(string name, bool on) => Find(name).GetComponent<Toggle>().isOn = on;

    // Clicks as the host does: only an active, interactable button; then a few frames.
    public static void Click(string name)
    {
        Button button = Find(name)?.GetComponent<Button>();
        Assert.True(button != null && button.interactable, "no button to click: " + name);
        button.onClick.Invoke();
        Frames(3);
    }
}
