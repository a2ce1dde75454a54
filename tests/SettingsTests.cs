// Parental gate, settings pages, history, share and the gift exchange form.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class SettingsTests
{
    // The gate's answer button that shows the product (right) or another number.
    static string Answer(bool right)
    {
        Match m = Regex.Match(App.Text("txtQuestion"), @"(\d) x (\d)");
        string product = (int.Parse(m.Groups[1].Value) * int.Parse(m.Groups[2].Value)).ToString();
        return new[] { "btn_0", "btn_1", "btn_2" }.First(b => App.Text(b + "/Text") == product == right);
    }

    // Answers the open gate rightly until settings show (a distractor may show the product too).
    internal static void PassGate() => App.Until(() =>
    {
        if (App.Active("PopupParentalVerification(Clone)")) App.Click(Answer(true));
        App.Frames(20);
        return App.Active("SettingUI(Clone)");
    });

    internal static void Settings(string openId = null)
    {
        App.Home(openId);
        App.Click("btnSetting");
        PassGate();
    }

    internal static void SignIn()
    {
        App.Click("btnLogin");
        App.Click("btnWechatLogin");
        App.Until(() => App.Text("vipContent/nameText") != "");
    }

    internal static string Printed(Action act)
    {
        TextWriter old = Console.Out, output = new StringWriter();
        Console.SetOut(output);
        try { act(); return output.ToString(); }
        finally { Console.SetOut(old); }
    }

    [Fact]
    public void GateWrongAnswerAsksAgainRightAnswerOpensSettings()
    {
        App.Home();
        App.Click("btnSetting");
        Assert.Matches(@"^[1-9] x [1-9] = $", App.Text("txtQuestion"));
        App.Click(Answer(false));
        App.Frames(30);
        Assert.Equal("", App.Text("txtAnswer"));
        Assert.True(App.Active("PopupParentalVerification(Clone)"));
        Assert.False(App.Active("SettingUI(Clone)"));
        PassGate();
        Assert.False(App.Active("PopupParentalVerification(Clone)"));
        Assert.False(PopupParentalVerification.needShowSettingUI);
    }

    [Fact]
    public void GatePausesTheVideoAndItsCloseResumesIt()
    {
        App.Home();
        App.Click("PictureLiteracyItem(Clone)");
        VideoPlayer video = null;
        App.Until(() => (video = UnityEngine.Object.FindObjectOfType<VideoPlayer>()) != null && video.isPlaying);
        App.Click("btnSetting");
        Assert.False(video.isPlaying);
        App.Click("PopupParentalVerification(Clone)/btnClose");
        Assert.True(video.isPlaying);
        Assert.True(App.Active("WatchItemAdsUI(Clone)"));
    }

    [Fact]
    public void SettingsButtonsOpenTheirPages()
    {
        Settings();
        Assert.True(App.Active("btnLogin"));
        Assert.False(App.Active("btnLoginout"));
        Assert.False(App.Active("btnExchange"));
        // Redeeming needs sign-in: the login page opens instead.
        foreach (var (button, page) in new[] { ("btnTime", "timePage"), ("btnUserInfo", "userInfoPage"), ("btnSuggest", "contactPage"),
                     ("btnContactUs", "contactUsPage"), ("btnLogin", "loginPage"), ("btnRedeemCode", "loginPage") })
        {
            App.Click(button);
            Assert.True(App.Active(page), page);
            App.Click(page + "/btnClose");
            Assert.False(App.Active(page), page);
        }
        App.Click("SettingUI(Clone)/btnBack");
        Assert.True(App.Active("PictureLiteracyUI(Clone)"));
    }

    [Fact]
    public void HistoryShowsARowPerEntry()
    {
        App.Home();
        UsersManager.Instance.AddHistory("我和家", "");
        UsersManager.Instance.AddHistory("大自然", "");
        App.Click("btnSetting");
        PassGate();
        App.Click("btnHistroy");
        Assert.True(App.Active("HistoryUI(Clone)/list/Item1"));
        Assert.False(App.Active("HistoryUI(Clone)/list/Item2"));
        App.Click("btnDeleteAll");
        Assert.Empty(UsersManager.Instance.historyList);
        App.Click("HistoryUI(Clone)/btnBack");
        Assert.True(App.Active("SettingUI(Clone)"));
    }

    [Fact]
    public void ShareAsksForSignInThenSharesToFriendAndMoments()
    {
        Settings("o_user_1");
        App.Click("btnShare");
        App.Click("btnShareFriend");
        Assert.False(App.Active("PopupSharePage(Clone)"));
        Assert.True(App.Active("loginPage"));
        App.Click("loginPage/btnClose");
        SignIn();
        string printed = Printed(() =>
        {
            App.Click("btnShare");
            App.Click("btnShareFriend");
            App.Click("btnSharePYQ");
        });
        Assert.Contains("shared to a friend by o_user_1", printed);
        Assert.Contains("shared to moments by o_user_1", printed);
    }

    // Each branch of the form once: empty field, phone length, server success, server refusal, no answer.
    [Fact]
    public void ExchangeFormChecksFieldsThenAsksTheServer()
    {
        void Submit() => App.Click("PopupSubmitAddress(Clone)/btnSubmit");
        Settings("o_user_1");
        SignIn();
        App.Until(() => UsersManager.Instance.point == 150);
        UIManager.Instance.ShowPopupUI(PopupUI.PopupSubmitAddress);
        App.Frames(2);
        Assert.Equal("150", App.Text("PopupSubmitAddress(Clone)/txtPoint"));
        App.Type("txtName", "王芳");
        App.Type("txtPhone", "1380013800");
        Submit();
        Assert.Equal(ConfigKeys.RECIPIENT_CANT_EMPTY, App.Text("txtError"));
        App.Type("txtAddress", "北京市海淀区1号");
        Submit();
        Assert.Equal(ConfigKeys.PHONENUMBER_ERROR, App.Text("txtError"));
        App.Type("txtPhone", "13800138000");
        Submit();
        App.Until(() => App.Active("submitSuccess"));
        App.Click("btnSubmitClose");
        Assert.False(App.Active("PopupSubmitAddress(Clone)"));
        UIManager.Instance.ShowPopupUI(PopupUI.PopupSubmitAddress);
        Submit();
        App.Until(() => App.Text("txtError") == ConfigKeys.EXCHANGE_MONTH_LIMITIED);
        Assert.Contains("OpenURL http://www.kidsapp.example/Userag.html", Printed(() => App.Click("btnRule")));
        App.StopServer();
        Submit();
        App.Until(() => App.Active("submitError"));
        App.Click("btnErrorClose");
        Assert.False(App.Active("submitError"));
        Assert.True(App.Active("PopupSubmitAddress(Clone)"));
    }
}
