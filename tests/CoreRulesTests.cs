/*
 * Exercises app-wide rules through the running app and through reflection: the rule texts behind
 * the terms buttons, the debug log panel, membership expiry against server time, the play-time
 * limit, asset bundle loading and caching, decrypting and parsing the server config, query-string
 * encoding, how answers reach HTTP callbacks, and popup stacking. Most tests start the app with
 * App.Start or reach settings through SettingsTests.Settings. They then click named objects and
 * wait with App.Until. Rule supplies the expected texts from disk, and Decrypt calls the decrypt
 * routines by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class CoreRulesTests
{
    /// <summary>
    /// Reads the expected rule text straight from Resources/Text/&lt;name&gt;.txt under the asset
    /// folder, so each assertion compares the popup with the file on disk rather than with a copy
    /// held in the test.
    /// </summary>
    static string Rule(string name) => File.ReadAllText(Path.Combine(Player.AssetsPath, "Resources/Text/" + name + ".txt"));

    /// <summary>
    /// Looks up the type SOLTEBEX_Decrypt in the assembly that holds AppMain and calls its public
    /// static method with one argument. Assembly.GetType returns null for an unknown name, so a
    /// missing type fails here with a NullReferenceException. Errors thrown inside the method
    /// arrive wrapped in a TargetInvocationException.
    /// </summary>
    static object Decrypt(string method, object arg) =>
        typeof(AppMain).Assembly.GetType("SOLTEBEX_Decrypt").GetMethod(method).Invoke(null, new[] { arg });

    [Fact]
    public void TermsLinksShowTheirTexts()
    {
        App.Start();
        // Each rule popup is closed with btnOK before the next button is pressed, so every check
        // reads the text loaded by the latest click.
        App.Click("btnPrivacy");
        Assert.Equal(Rule("privacy"), App.Text("txtRule"));
        App.Click("btnOK");
        App.Click("btnUse");
        Assert.Equal(Rule("use"), App.Text("txtRule"));
        App.Click("btnOK");
        SettingsTests.Settings();
        App.Click("btnVip");
        App.Click("btnRuleVip");
        Assert.Equal(Rule("vip"), App.Text("txtRule"));
        App.Click("btnOK");
        App.Click("PopupVipPage(Clone)/btnClose");
        // Opening the login page's rule link right after the VIP terms checks that the reused
        // popup swaps its text back to the terms of use.
        App.Click("btnLogin");
        App.Click("loginPage/btnRule"); // the kept popup last showed the VIP plan
        Assert.Equal(Rule("use"), App.Text("txtRule"));
    }

    [Fact]
    public void DebugPanelShowsLogLinesAndCloseClearsIt()
    {
        App.Start();
        GameObject panel = App.Find("DebugUI");
        UnityEngine.UI.Text log = App.Find("debugText").GetComponent<UnityEngine.UI.Text>();
        // Waits until the panel has mirrored both the asset count line and the server time
        // response, so the close below clears a log that is known to hold text.
        App.Until(() => log.text.Contains("Total DownLoad Assets Number") && log.text.Contains("/cxServertime response = {\"servertime\""));
        // Closing hides the panel and empties its text. The last check then requires the log to
        // begin with the user level response, so only lines logged after the close appear.
        App.Click("DebugUI/btnClose");
        Assert.False(panel.activeSelf);
        Assert.Equal("", log.text);
        App.Click("btnAccept");
        App.Until(() => App.Active("btnStart"));
        App.Click("btnStart");
        App.Until(() => panel.activeSelf);
        Assert.StartsWith("/cxuserlevel response = [", log.text);
    }

    [Fact]
    public void MembershipEndsOnceServerTimePassesItsExpiry()
    {
        SettingsTests.Settings("o_user_2");
        // The server time the app holds must be within a minute of the local clock, so the expiry
        // arithmetic below works on real time.
        Assert.InRange(ConnectionManager.Instance.currentServerTime - DateTimeOffset.UtcNow.ToUnixTimeSeconds(), -60, 60);
        App.Click("btnLogin");
        App.Click("btnWechatLogin");
        // A signed-in member sees the renewal button instead of the VIP one.
        App.Until(() => App.Active("btnReVip"));
        Assert.False(App.Active("btnVip"));
        // Server time is pushed to two seconds before expiry. One frame later the user is still
        // VIP; after RunFor(3) the time has passed expireTimeStamp, so IsVip turns false and the
        // plain VIP button returns.
        ConnectionManager.Instance.currentServerTime = UsersManager.Instance.userVo.expireTimeStamp - 2;
        App.Frames(1);
        Assert.True(UsersManager.Instance.IsVip);
        Player.RunFor(3);
        Assert.False(UsersManager.Instance.IsVip);
        Assert.True(App.Active("btnVip"));
    }

    [Fact]
    public void TimeLimitEndsTheApp()
    {
        SettingsTests.Settings();
        App.Click("btnTime");
        // Toggle1 picks a preset limit, and submitting closes the time page.
        App.Toggle("timePage/Toggle1", true);
        App.Click("btnSubmit");
        Assert.False(App.Active("timePage"));
        // The two runs bracket the limit: there is no quit after 895, and a quit by 895 + 10 =
        // 905, so the preset must end the app inside that window.
        Player.RunFor(895);
        Assert.False(Player.HasQuit);
        Player.RunFor(10);
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void TimeLimitZeroCancelsAndTypedMinutesOverrideThePreset()
    {
        SettingsTests.Settings();
        App.Click("btnTime");
        // Typed minutes alone set a limit of 1. The next submit clears the text and picks the
        // first toggle, which must cancel the limit, since 70 then passes without a quit.
        App.Type("inputText", "1");
        App.Click("btnSubmit");
        App.Click("btnTime");
        App.Type("inputText", "");
        App.Toggle("timePage/Toggle", true);
        App.Click("btnSubmit");
        Player.RunFor(70);
        Assert.False(Player.HasQuit);
        App.Click("btnTime");
        // With Toggle3 chosen and "1" typed, the typed minute wins: the app quits within 62, just
        // past one minute.
        App.Toggle("timePage/Toggle", false);
        App.Toggle("timePage/Toggle3", true);
        App.Type("inputText", "1");
        App.Click("btnSubmit");
        Player.RunFor(62);
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void AssetManagerLoadsFromABundleThenFromTheCache()
    {
        App.Start(server: false);
        // Builds a temporary StreamingAssets folder with one loose file under words/hello and
        // points Player.AssetsPath at its parent, so the asset manager reads only this tree.
        string assets = Player.AssetsPath, dir = Directory.CreateTempSubdirectory().FullName + "/StreamingAssets/";
        Directory.CreateDirectory(dir + "words/hello");
        File.WriteAllText(dir + "words/hello/hello.txt", "你好");
        Player.AssetsPath = Path.GetDirectoryName(dir.TrimEnd('/'));
        try
        {
            UnityEngine.Object first = null, second = null;
            bool failed = false;
            // without a manifest a load calls back with nothing
            AssetManager.Instance.RefreshUndependenceList();
            AssetManager.Instance.startLoadAssetAsync<TextAsset>("words/hello.txt", a => failed = a == null);
            App.Frames(1);
            Assert.True(failed);
            Directory.CreateDirectory(dir + "MainAssetBundle");
            // The manifest names the bundle words/hello with an empty dependency list. Once it is
            // in place, the same path loads and yields the file's text.
            File.WriteAllText(dir + "MainAssetBundle/AssetBundleManifest.json", "{\"words/hello\": []}");
            AssetManager.Instance.startLoadAssetAsync<TextAsset>("words/hello.txt", a => first = a);
            App.Until(() => first != null, 5);
            Assert.Equal("你好", ((TextAsset)first).text);
            // With the source folder deleted, the third load can only succeed from the cache, and
            // Assert.Same requires the very object handed out the first time.
            Directory.Delete(dir + "words", true);
            AssetManager.Instance.startLoadAssetAsync<TextAsset>("words/hello.txt", a => second = a);
            App.Frames(1);
            Assert.Same(first, second);
        }
        finally
        {
            // Restored in finally so that a failed assertion does not leave later tests reading
            // the temporary folder.
            Player.AssetsPath = assets;
        }
    }

    [Fact]
    public void ConfigFromTheServerDecryptsToTheCatalogueSections()
    {
        App.Start();
        // Fetches the published config and decrypts it by reflection. The result must match
        // data/catalogue.json node for node before it is parsed.
        WWW www = new WWW("https://storage.example/config.json");
        App.Until(() => www.isDone);
        string text = (string)Decrypt("decrypt", www.text);
        JsonNode cat = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data/catalogue.json")));
        Assert.True(JsonNode.DeepEquals(cat, JsonNode.Parse(text)));
        // A fresh GlobalConfig is filled from the decrypted text. Each of the six sections must
        // hold as many entries as the catalogue array under the same key.
        GlobalConfig c = new GlobalConfig();
        c.InitData(JSON.Parse(text));
        string[] keys = { "PictureLiteracy", "InterestingLiteracy", "CopybookPractice", "WatchAnimation", "AnimationContent", "LiteracyContent" };
        Assert.Equal(keys.Select(k => cat[k].AsArray().Count), new[] { c.pictureLiteracyDataList.Count, c.interestingLiteracyDataList.Count,
            c.copybookPracticeDataList.Count, c.watchAnimationDataList.Count, c.animationContentDataList.Count, c.literacyContentDataList.Count });
        // Costs are compared across every item of every picture lesson, in order, flattened into
        // one sequence.
        Assert.Equal(cat["PictureLiteracy"].AsArray().SelectMany(p => p["itemList"].AsArray()).Select(i => (float)i["cost"]),
            c.pictureLiteracyDataList.SelectMany(p => p.itemList).Select(i => i.cost));
        // The catalogue's nameList for the first item feeds wordList, so the words must match one
        // for one.
        Assert.Equal(cat["PictureLiteracy"][0]["itemList"][0]["nameList"].AsArray().Select(w => (string)w["word"]),
            c.pictureLiteracyDataList[0].itemList[0].wordList.Select(w => w.word));
        Assert.Equal(cat["LiteracyContent"].AsArray().Select(l => l["AnswerList"].AsArray().Count), c.literacyContentDataList.Select(l => l.answerDataList.Count));
        Assert.Equal((string)cat["adsImageUrl"], c.adsImageUrl);
    }

    [Fact]
    public void QueryStringsAreSortedSkipEmptyValuesAndParseBack()
    {
        // Keys come out sorted (a_1 before w_3) and joined with '&'. b is dropped because its
        // value is empty, so parsing the string back gives only the two kept pairs.
        string text = (string)Decrypt("ParseToString", new Dictionary<string, string> { ["w_3"] = "5", ["b"] = "", ["a_1"] = "10" });
        Assert.Equal("a_1=10&w_3=5", text);
        Assert.Equal(new Dictionary<string, string> { ["a_1"] = "10", ["w_3"] = "5" }, (Dictionary<string, string>)Decrypt("ParseToDictionary", text));
        // A dictionary whose only value is empty produces the empty string.
        Assert.Equal("", Decrypt("ParseToString", new Dictionary<string, string> { ["b"] = "" }));
    }

    [Fact]
    public void LatestCallbackForAnAddressTakesItsAnswers()
    {
        App.Start();
        int earlier = 0;
        List<string> seen = new List<string>();
        // Two requests go to the same address. The earlier callback must never run, and both
        // answers must reach the later one.
        ConnectionManager.Instance.SendParamsHttpRequest(Protocol.QUERY_POINT, new[] { "openid" }, new[] { "o_user_1" }, (req, resp) => earlier++);
        ConnectionManager.Instance.SendParamsHttpRequest(Protocol.QUERY_POINT, new[] { "openid" }, new[] { "o_user_2" },
            (req, resp) => seen.Add((string)req["openid"] + ":" + (int)resp["jifen"]));
        App.Until(() => seen.Count == 2);
        Assert.Equal(0, earlier);
        // Every entry the later callback sees carries o_user_2 as its request openid, and the
        // o_user_2 answer reports 20 points.
        Assert.Contains("o_user_2:20", seen);
        Assert.All(seen, s => Assert.StartsWith("o_user_2:", s));
    }

    [Fact]
    public void ReopenedKeptPopupGoesToTheFront()
    {
        App.Start();
        App.Click("btnUse");
        App.Click("btnOK");
        // A message popup is opened after the rule popup was closed, so reopening the rule popup
        // has to move it above the message.
        UIManager.Instance.ShowPopupMessage("x");
        App.Click("btnPrivacy");
        Transform canvas = App.Find("Canvas").transform;
        // Canvas children are drawn in sibling order, so the last child is frontmost; the kept
        // rule popup must be that child.
        Assert.Same(App.Find("PopupUserRuleUI(Clone)").transform, canvas.GetChild(canvas.childCount - 1));
    }
}
