// Parental gate, settings pages, history, share and the gift exchange form.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class SettingsTests
{
    // Home, then the settings screen.
    internal static void Settings(string openId = null)
    {
        App.Home(openId);
        App.Settings();
    }

    /// <summary>
    /// Runs act with Console.Out swapped for a StringWriter and returns what it printed. The
    /// finally block puts the old writer back even when act throws, so later tests still print to
    /// the console.
    /// </summary>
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
        // The question is a product of two digits from 1 to 9, shown with the answer field empty.
        Assert.Matches(@"^[1-9] x [1-9] = $", App.Text("txtQuestion"));
        // A wrong answer empties the field and keeps the gate open without opening settings.
        App.Click(App.Answer(false));
        App.Frames(30);
        Assert.Equal("", App.Text("txtAnswer"));
        Assert.True(App.Active("PopupParentalVerification(Clone)"));
        Assert.False(App.Active("SettingUI(Clone)"));
        for (int i = 0; i < 600; i++) // only the answer's button shows the product
        {
            string product = App.Text(App.Answer(true) + "/Text");
            Assert.Single(new[] { "btn_0", "btn_1", "btn_2" }, b => App.Text(b + "/Text") == product);
            // The wrong answer's handler is invoked directly, with no frames between, so each of
            // the 600 rounds gets a fresh question.
            App.Find(App.Answer(false)).GetComponent<Button>().onClick.Invoke();
        }
        App.PassGate();
        Assert.False(App.Active("PopupParentalVerification(Clone)"));
        // Passing the gate clears needShowSettingUI as well as closing the popup.
        Assert.False(PopupParentalVerification.needShowSettingUI);
    }

    [Fact]
    public void GatePausesTheVideoAndItsCloseResumesIt()
    {
        App.Home();
        // The first picture lesson is opened and its video awaited, so the test can see the gate
        // pause playback and its close resume it.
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
        // While signed out, the screen offers login and hides logout and exchange.
        Assert.True(App.Active("btnLogin"));
        Assert.False(App.Active("btnLoginout"));
        Assert.False(App.Active("btnExchange"));
        // Redeeming needs sign-in: the login page opens instead.
        foreach (var (button, page) in new[] { ("btnTime", "timePage"), ("btnUserInfo", "userInfoPage"), ("btnSuggest", "contactPage"),
                     ("btnContactUs", "contactUsPage"), ("btnLogin", "loginPage"), ("btnRedeemCode", "loginPage") })
        {
            App.Click(button);
            // The page name is passed as the assertion message, naming which pair failed.
            Assert.True(App.Active(page), page);
            App.Click(page + "/btnClose");
            Assert.False(App.Active(page), page);
        }
        App.Click("SettingUI(Clone)/btnBack");
        Assert.True(App.Active("PictureLiteracyUI(Clone)"));
    }

    // Each chosen lesson video is an entry; the screen pages 8 rows at a time and follows deletes at once.
    [Fact]
    public void HistoryListsChosenVideosPageByPage()
    {
        static string Row(int i) => App.Text("list/Item" + i + "/txtDesc");
        App.Home();
        LessonTests.OpenLesson(0); // its first video, 天空, is chosen on opening
        // Ten choices in all: 天空 on opening, then 山水 and 天空 in turn, ending on 山水.
        for (int i = 0; i < 9; i++) LessonTests.ClickChild("scrollViewContainer", 1 - i % 2); // 山水, 天空, ...
        App.Settings();
        App.Click("btnHistroy");
        // Rows run oldest first and read as the name, two spaces, then a number.
        Assert.Matches(@"^天空  \d", Row(0));
        Assert.Matches(@"^山水  \d", Row(1));
        Assert.NotNull(App.Find("list/Item0/itemIcon").GetComponent<Image>().sprite);
        // Deleting the first row leaves nine: page 1 holds Item0 to Item7 and page 2 holds one
        // row.
        App.Click("list/Item0/btnDelete");
        Assert.StartsWith("山水", Row(0));
        Assert.True(App.Active("list/Item7"));
        for (int i = 0; i < 2; i++) App.Click("btnRight"); // the second page is the last
        Assert.Equal((true, false), (App.Active("list/Item0"), App.Active("list/Item1")));
        App.Click("btnLeft");
        Assert.True(App.Active("list/Item7"));
        // Delete all empties the list at once.
        App.Click("btnDeleteAll");
        Assert.False(App.Active("list/Item0"));
        App.Click("HistoryUI(Clone)/btnBack");
        Assert.True(App.Active("SettingUI(Clone)"));
    }

    [Fact]
    public void ShareAsksForSignInThenSharesToFriendAndMoments()
    {
        // o_user_1 is given but not yet signed in, so sharing first sends the user to the login
        // page.
        Settings("o_user_1");
        App.Click("btnShare");
        App.Click("btnShareFriend");
        Assert.False(App.Active("PopupSharePage(Clone)"));
        Assert.True(App.Active("loginPage"));
        App.Click("loginPage/btnClose");
        App.SignIn();
        // After sign-in, both share buttons print a line naming the user.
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
        App.SignIn();
        // The form shows the user's 150 points once sign-in has loaded them.
        App.Until(() => UsersManager.Instance.point == 150);
        UIManager.Instance.ShowPopupUI(PopupUI.PopupSubmitAddress);
        App.Frames(2);
        Assert.Equal("150", App.Text("PopupSubmitAddress(Clone)/txtPoint"));
        App.Type("txtName", "王芳");
        // The address is left empty first. Then the ten-digit phone is refused, and eleven digits
        // pass the checks and reach the server.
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
        // Submitting again is refused by the server with the monthly limit message.
        App.Until(() => App.Text("txtError") == ConfigKeys.EXCHANGE_MONTH_LIMITED);
        Assert.Contains("OpenURL http://www.kidsapp.example/Userag.html", Printed(() => App.Click("btnRule")));
        // With the server stopped, the submit gets no answer and shows the error panel; closing
        // that panel keeps the form open.
        App.StopServer();
        Submit();
        App.Until(() => App.Active("submitError"));
        App.Click("btnErrorClose");
        Assert.False(App.Active("submitError"));
        Assert.True(App.Active("PopupSubmitAddress(Clone)"));
    }
}
