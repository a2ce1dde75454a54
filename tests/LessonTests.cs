/*
 * Drives the picture lessons end to end: loading a lesson's content, playing its videos, gating
 * items by cost and VIP, buying an item, the copybook tracing pages and the word video popup. The
 * helpers find the lesson screen's video player and item list by object name. ClickChild presses
 * one of several same-named buttons by index. OpenLesson uses ClickChild on the home list, then
 * waits until the lesson screen is active and its preparing overlay is gone. PointsTests and
 * SettingsTests reuse both helpers.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class LessonTests
{
    /// <summary>
    /// Looked up afresh on each use, so it follows whichever lesson screen is open.
    /// </summary>
    static VideoPlayer Video => App.Find("WatchItemAdsUI(Clone)/video").GetComponent<VideoPlayer>();

    static Transform Items => App.Find("scrollViewContainer").transform;

    /// <summary>
    /// An item counts as locked while its lockedIcon child is active.
    /// </summary>
    static bool Locked(int i) => Items.GetChild(i).Find("lockedIcon").gameObject.activeSelf;

    // Clicks the i-th of same-named buttons under parent, as the host clicks one button.
    internal static void ClickChild(string parent, int i)
    {
        Button b = App.Find(parent).transform.GetChild(i).GetComponent<Button>();
        // Asserting active and interactable first makes a hidden or disabled button fail the test
        // instead of being pressed through its handler.
        Assert.True(b.gameObject.activeInHierarchy && b.interactable);
        b.onClick.Invoke();
        App.Frames(3);
    }

    // Opens the picture lesson at index i of the home list and waits for its video list.
    internal static void OpenLesson(int i)
    {
        ClickChild("PictureLiteracyUI(Clone)/container", i);
        App.Until(() => App.Active("WatchItemAdsUI(Clone)") && !App.Active("prepareObj"));
    }

    [Fact]
    public void LessonLoadsContentThenPlaysPausesAndWordCardOpensTracing()
    {
        App.Home();
        ClickChild("PictureLiteracyUI(Clone)/container", 1);
        // The loading popup appears on the click itself, before the lesson's content is ready, and
        // is gone once the list is shown.
        Assert.True(App.Active("PopupLoadingAsset(Clone)"));
        App.Until(() => App.Active("WatchItemAdsUI(Clone)") && !App.Active("prepareObj"));
        Assert.False(App.Active("PopupLoadingAsset(Clone)"));
        // Lesson 1 has four items, each with a downloaded icon, and its first video, v201, starts
        // playing on its own.
        Assert.Equal(4, Items.childCount);
        Assert.All(Enumerable.Range(0, 4), i => Assert.NotNull(Items.GetChild(i).Find("icon").GetComponent<Image>().sprite));
        Assert.NotNull(App.Find("Word_2").GetComponent<Image>().sprite);
        Assert.EndsWith("v201.mp4", Video.url);
        Assert.True(Video.isPlaying);
        App.Click("btnPause");
        Assert.False(Video.isPlaying);
        App.Click("btnPlay");
        Assert.True(Video.isPlaying);
        // A word card opens the tracing popup with that character's video and pauses the lesson
        // video; the popup's back button resumes it.
        App.Click("Word_1");
        Assert.True(App.Active("PopupCopybookPractice(Clone)"));
        Assert.EndsWith("c16.mp4", App.Find("PopupCopybookPractice(Clone)/videoObject").GetComponent<VideoPlayer>().url);
        Assert.False(Video.isPlaying);
        App.Click("PopupCopybookPractice(Clone)/btnBack");
        Assert.True(Video.isPlaying);

        // a lesson with nothing to download opens its list at once
        var bare = PictureLiteracyData.CreateFromJSON("{\"id\":\"99\",\"itemList\":[{\"name\":\"x\",\"iconUrl\":\"\",\"videoUrl\":\"\",\"wordList\":[]}]}");
        bare.InitResourceData();
        UIManager.Instance.ShowPopupUI(PopupUI.PopupLoadingAsset).GetComponent<PopupLoadingAsset>().StartLoading(bare);
        App.Until(() => Items.childCount == 1 && !App.Active("PopupLoadingAsset(Clone)"));
    }

    // Lesson 大自然: 天空, 山水 free; 火和木 3 yuan; 花草 VIP; 动物 5 yuan.
    [Theory]
    [InlineData(null)]
    [InlineData("o_user_2")]
    public void ItemsAreGatedByCostAndVip(string vipUser)
    {
        App.Home(vipUser);
        // A null vipUser runs the test as a guest. o_user_2 signs in and waits for IsVip so that
        // the VIP item unlocks.
        bool vip = vipUser != null;
        if (vip)
        {
            App.Settings();
            App.SignIn();
            App.Until(() => UsersManager.Instance.IsVip);
            App.Click("SettingUI(Clone)/btnBack");
        }
        OpenLesson(0);
        // Expected locks by index: both free items open, the 3 yuan item locked, the VIP item
        // locked only for a guest, and the 5 yuan item locked.
        Assert.Equal(new[] { false, false, true, !vip, true }, Enumerable.Range(0, 5).Select(Locked));
        ClickChild("scrollViewContainer", 1);
        // Item 1 is free, so clicking it switches the video to v102.
        App.Frames(2);
        Assert.EndsWith("v102.mp4", Video.url);
        ClickChild("scrollViewContainer", 2);
        // A paid item shows its price popup and leaves the playing video unchanged.
        Assert.Equal("3元", App.Text("priceText"));
        Assert.EndsWith("v102.mp4", Video.url);
        App.Click("PopupBuyItem(Clone)/btnClose");
        ClickChild("scrollViewContainer", 3);
        App.Frames(2);
        // For a member, the VIP item plays v104. For a guest it opens the VIP guide popup, keeps
        // v102 and pauses playback until that popup closes.
        Assert.Equal(!vip, App.Active("PopupGuideToVIP(Clone)"));
        Assert.EndsWith(vip ? "v104.mp4" : "v102.mp4", Video.url);
        // Everything below runs only for a guest.
        if (vip) return;
        Assert.False(Video.isPlaying);
        App.Click("PopupGuideToVIP(Clone)/btnClose");
        Assert.True(Video.isPlaying);
        // A guest who buys is sent to sign in first.
        ClickChild("scrollViewContainer", 4);
        App.Click("btnWeChatBuy");
        Assert.True(App.Active("SettingUI(Clone)/loginPage"));
        Assert.False(App.Active("PopupBuyItem(Clone)"));
    }

    [Fact]
    public void PurchaseUnpaidShowsErrorPaidUnlocksAndServerKeepsOrder()
    {
        // o_user_1 signs in but is not VIP, so the 5 yuan item is locked and has to go through
        // purchase.
        App.Home("o_user_1");
        App.Settings();
        App.SignIn();
        App.Click("SettingUI(Clone)/btnBack");
        OpenLesson(0);
        ClickChild("scrollViewContainer", 4);
        Assert.Equal("5元", App.Text("priceText"));
        App.Click("btnWeChatBuy");
        // The first payment answer is unpaid: an error message shows, the buy popup closes and the
        // item stays locked.
        App.Until(() => App.Active("PopupMessage(Clone)"));
        Assert.Equal(ConfigKeys.PAY_ERROR, App.Text("txtMessage"));
        Assert.False(App.Active("PopupBuyItem(Clone)"));
        Assert.True(Locked(4));
        App.Click("PopupMessage(Clone)/btnClose");

        // With answerPaid set, the next purchase goes through and the item unlocks without the
        // lesson being reopened.
        com.pridarel.pictureliteracy.MainActivity.answerPaid = true;
        ClickChild("scrollViewContainer", 4);
        App.Click("btnWeChatBuy");
        App.Until(() => !Locked(4));
        Assert.False(App.Active("PopupBuyItem(Clone)"));
        ClickChild("scrollViewContainer", 4);
        App.Frames(2);
        Assert.EndsWith("v105.mp4", Video.url);
        // Requesting the user info again makes the order list show the purchase of item 105, with
        // total_fee 500 against the 5元 price shown.
        SDKManager.Instance.SendGetUserInfoRequest("o_user_1");
        App.Until(() => UsersManager.Instance.orderList.Any(o => o.productId == "105" && o.total_fee == 500));

        // The next lesson (4 items) starts at its first item with the left button off.
        App.Click("WatchItemAdsUI(Clone)/btnBack");
        OpenLesson(1);
        Assert.Equal(4, Items.childCount);
        Assert.EndsWith("v201.mp4", Video.url);
        Assert.False(App.Find("WatchItemAdsUI(Clone)").transform.Find("btnLeft").GetComponent<Button>().interactable);
    }

    [Fact]
    public void CopybookPagesUnlockedFirstAndTracingSavesPicture()
    {
        App.Home();
        App.Click("btnZiTie");
        // The characters span two pages.
        Assert.Equal("1/2", App.Text("txtPage"));
        // The 11 characters of free items come first.
        Assert.All(Enumerable.Range(0, 11), i => Assert.Equal(0, GlobalConfig.Instance.GetItemAdsData(App.Text("Item" + i + "/txtWord")).cost));
        // Two clicks right still show 2/2, so paging stops at the last page. That page holds a
        // single entry while page 1 fills Item0 to Item23, giving 24 per page and 25 in all.
        App.Click("CopybookPracticeUI(Clone)/btnRight");
        App.Click("CopybookPracticeUI(Clone)/btnRight");
        Assert.Equal("2/2", App.Text("txtPage"));
        Assert.True(App.Active("Item0") && !App.Active("Item1"));
        App.Click("CopybookPracticeUI(Clone)/btnLeft");
        Assert.Equal("1/2", App.Text("txtPage"));
        Assert.True(App.Active("Item23"));

        string word = App.Text("Item0/txtWord");
        App.Click("Item0");
        App.Until(() => App.Active("baseWordPicture"), 30);
        // Choosing Pen_2 places it at x 460 while Pen_0 stays at 560.
        App.Click("Pen_2");
        Assert.Equal(460, App.Find("Pen_2").transform.localPosition.x);
        Assert.Equal(560, App.Find("Pen_0").transform.localPosition.x);
        PointsTests.Stroke();
        PointsTests.Stroke();
        // Two strokes give two lines, the second drawn in the chosen pen's colour. btnXPC then
        // removes one, leaving a single line.
        Transform lines = App.Find("PopupCopybookPractice(Clone)/DrawLine").transform;
        Assert.Equal(new Color(0.1f, 0.4f, 0.9f, 1), lines.GetChild(1).GetComponent<LineRenderer>().startColor);
        App.Click("btnXPC");
        Assert.Equal(1, lines.childCount);
        // Confirming plays the correct picture sequence, after which the popup closes on its own.
        App.Click("btnOk");
        Assert.True(App.Active("correctPicSequence"));
        App.Until(() => !App.Active("PopupCopybookPractice(Clone)"));
        // The character's word hands on its points.
        Assert.Equal(GlobalConfig.Instance.GetWordData(word).jifen, UsersManager.Instance.point);
        // The tracing is saved as a picture file named by the copybook entry's id. The grid then
        // shows that picture with the word text cleared.
        Assert.True(File.Exists(ConstValue.GetPicturePathById(GlobalConfig.Instance.GetCopyBookPracticeData(word).id)));
        Assert.NotNull(App.Find("Item0/iconImage").GetComponent<Image>().sprite);
        Assert.Equal("", App.Text("Item0/txtWord"));
    }

    // Job 18: nothing in the app opens the word-video popup; it is opened here as its caller would.
    [Fact]
    public void WordVideoPopupStepsThroughWordsAndCloseResumesLesson()
    {
        App.Home();
        OpenLesson(0);
        App.Click("btnPause");
        var words = GlobalConfig.Instance.pictureLiteracyDataList[0].itemList[0].wordList;
        // The popup is given the first item's words while the lesson video is paused, and it
        // starts on the first word's video.
        UIManager.Instance.ShowPopupUI(PopupUI.PopupWordAds).GetComponent<PopupWordAds>().InitData(words);
        App.Frames(2);
        VideoPlayer v = App.Find("wordVideo").GetComponent<VideoPlayer>();
        Button left = App.Find("PopupWordAds(Clone)/btnLeft").GetComponent<Button>(), right = App.Find("PopupWordAds(Clone)/btnRight").GetComponent<Button>();
        Assert.True(v.url.EndsWith("w01.mp4") && v.isPlaying && !left.interactable && right.interactable);
        // After two steps right, the third and last word plays with right disabled; one step left
        // returns to the second word.
        App.Click("PopupWordAds(Clone)/btnRight");
        App.Click("PopupWordAds(Clone)/btnRight");
        Assert.True(v.url.EndsWith("w03.mp4") && v.isPlaying && left.interactable && !right.interactable);
        App.Click("PopupWordAds(Clone)/btnLeft");
        Assert.True(v.url.EndsWith("w02.mp4") && right.interactable);
        // Closing the popup resumes the lesson video, even though it was paused before the popup
        // opened.
        App.Click("PopupWordAds(Clone)/btnClose");
        Assert.False(App.Active("PopupWordAds(Clone)"));
        Assert.True(Video.isPlaying);
    }
}
