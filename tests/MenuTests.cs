/*
 * Tests the main menu: the QR code scanner, the ad picture and its popup, the go-to-learn prompt,
 * the fun literacy list and the animation player. Scan renders a QR code, or a blank white
 * picture, to a PNG file. It starts the app with that file as the camera image, goes through the
 * start screens to the main menu and opens the scanner. Each scanner test therefore begins with
 * the scanner showing.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class MenuTests
{
    // Starts the app with the camera showing a QR code of text (a blank picture when null), opens the menu and the scanner.
    static void Scan(string text)
    {
        // The blank picture is 120 by 120 RGBA with every byte at 255, which is opaque white and
        // gives the scanner nothing to read.
        byte[] rgba = new byte[120 * 120 * 4];
        int w = 120, h = 120;
        if (text != null)
        {
            // For a code, ZXing renders the text at 240 by 240 with a margin of 2, and its pixels
            // and size replace the blank ones.
            var qr = new ZXing.BarcodeWriterPixelData { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.Common.EncodingOptions { Width = 240, Height = 240, Margin = 2 } }.Write(text);
            (rgba, w, h) = (qr.Pixels, qr.Width, qr.Height);
        }
        else Array.Fill(rgba, (byte)255);
        // The picture is written to a temp file because App.Start takes the camera image as a
        // path.
        string png = Path.GetTempFileName();
        using (FileStream f = File.Create(png))
            new StbImageWriteSharp.ImageWriter().WritePng(rgba, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, f);
        App.Start(webcam: png);
        App.Click("btnAccept");
        App.Until(() => App.Active("btnStart"));
        App.Click("btnStart");
        // The menu is shown directly after start so that the QR button is on screen.
        UIManager.Instance.ShowUI(UIMenu.MainUI);
        App.Frames(3);
        App.Click("btnQRCode");
        Assert.True(App.Active("QRCodeUI(Clone)"));
    }

    [Theory]
    [InlineData("{\"productId\":\"p1\",\"subProductId\":\"102\"}", "v102")]
    [InlineData("hello", null)]
    [InlineData("{\"productId\":\"p9\",\"subProductId\":\"101\"}", null)]
    public void QrCodeOpensItsLessonOrTellsOfABadCode(string text, string video)
    {
        Scan(text);
        // After reading any code, good or bad, the scanner closes itself within five.
        App.Until(() => !App.Active("QRCodeUI(Clone)"), 5);
        if (video == null)
        {
            // A bad code shows QRCODE_ERROR and leaves the user on the main menu.
            Assert.Equal(ConfigKeys.QRCODE_ERROR, App.Text("PopupMessage(Clone)/txtMessage"));
            Assert.True(App.Active("MainUI(Clone)"));
            return;
        }
        App.Until(() => App.Active("WatchItemAdsUI(Clone)"));
        Assert.Contains(video, App.Find("WatchItemAdsUI(Clone)").GetComponentInChildren<VideoPlayer>().url);
    }

    [Fact]
    public void QrScannerClosesAfterTwentySecondsWithoutACode()
    {
        Scan(null);
        // Frame counts are written as 30 × seconds: the scanner is still open after 18 and closed
        // after 21, with no error message.
        App.Frames(30 * 18);
        Assert.True(App.Active("QRCodeUI(Clone)"));
        App.Frames(30 * 3);
        Assert.False(App.Active("QRCodeUI(Clone)"));
        Assert.True(App.Active("MainUI(Clone)"));
        Assert.False(App.Active("PopupMessage(Clone)"));
        for (int i = 0; i < 2; i++) // each opening keeps one moving tween on the scan bar
        {
            App.Click("btnQRCode");
            Assert.Equal(1, App.Tweens(App.Find("qrScanImage").transform));
            App.Click("QRCodeUI(Clone)/btnClose");
        }
    }

    [Fact]
    public void MenuShowsAdsLearnPromptAndFunLiteracyLessons()
    {
        App.Home();
        UIManager.Instance.ShowUI(UIMenu.MainUI);
        App.Until(() => App.Find("adsImage")?.GetComponent<Image>().sprite != null);
        // Console output is captured around the click because the link is seen only as a printed
        // OpenURL line.
        var output = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(output);
        App.Click("adsImage");
        Console.SetOut(stdout);
        Assert.Contains("OpenURL " + GlobalConfig.Instance.adsLinkUrl, output.ToString());
        // Clicking the picture also closes the popup.
        Assert.False(App.Active("PopupAdsImage(Clone)"));
        for (int i = 0; i < 2; i++) // each opening keeps one bobbing tween on the picture
        {
            UIManager.Instance.ShowPopupUI(PopupUI.PopupAdsImage);
            App.Frames(3);
            Assert.Equal(1, App.Tweens(App.Find("adsImage").transform));
            App.Click("PopupAdsImage(Clone)/btnClose");
        }

        App.Click("btnLearn");
        App.Click("PopupGoToLearn(Clone)/btnLearn");
        Assert.False(App.Active("PopupGoToLearn(Clone)"));
        Assert.True(App.Active("PictureLiteracyUI(Clone)"));

        // With the link cleared, showing the menu again no longer opens the ad popup.
        GlobalConfig.Instance.adsLinkUrl = "";
        App.Click("PopupAdsImage(Clone)/btnClose");
        UIManager.Instance.ShowUI(UIMenu.MainUI);
        App.Frames(3);
        Assert.False(App.Active("PopupAdsImage(Clone)"));
        App.Click("btnQWSZ");
        Transform list = App.Find("InterestingLiteracyUI(Clone)/container").transform;
        // Three children: the heading and two lessons, the second of which is locked.
        Assert.Equal(3, list.childCount);
        Assert.Equal("认识日月", list.GetChild(1).Find("itemName").GetComponent<Text>().text);
        Assert.False(list.GetChild(1).Find("lockedIcon").gameObject.activeSelf);
        Assert.True(list.GetChild(2).Find("lockedIcon").gameObject.activeSelf);
        // The locked lesson goes to the buy popup showing its name and does not start loading
        // content.
        list.GetChild(2).GetComponent<Button>().onClick.Invoke();
        App.Frames(3);
        Assert.Equal("认识山水", App.Text("PopupBuyItem(Clone)/itemNameText"));
        Assert.False(App.Active("PopupLoadingAsset(Clone)"));
    }

    [Fact]
    public void AnimationListOpensPlayerThatPausesAndPlays()
    {
        App.Home();
        UIManager.Instance.ShowUI(UIMenu.WatchAnimationUI);
        App.Frames(3);
        // Two animations are listed, and the first one's icon opens the player on a301.
        Assert.Equal(2, App.Find("WatchAnimationUI(Clone)/container").transform.childCount);
        App.Click("WatchAnimationItem(Clone)/ItemIcon");
        VideoPlayer video = App.Find("AnimationContentUI(Clone)").GetComponentInChildren<VideoPlayer>();
        App.Until(() => video.isPlaying);
        Assert.False(App.Active("AnimationContentUI(Clone)/prepareObj"));
        Assert.EndsWith("a301.mp4", video.url);
        App.Click("btnPause");
        // While paused, the frame number holds steady over ten frames; after play it advances.
        long frame = video.frame;
        App.Frames(10);
        Assert.Equal(frame, video.frame);
        App.Click("btnPlay");
        App.Frames(10);
        Assert.True(video.frame > frame);
        // Choosing another entry in the player's list switches the video to a302.
        App.Click("AnimationContentItem(Clone)/ItemIcon");
        App.Until(() => video.isPlaying);
        Assert.EndsWith("a302.mp4", video.url);
    }
}
