/*
 * Checks the app's start flow through the App and Player helpers: the terms panel, accepting or
 * cancelling it, the loading text and downloads, the home screen's first lesson and welcome audio,
 * and retrying after a failed config request. The first test also reloads the main scene to check
 * that accepting the terms is remembered.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTermsThenHomeWithCatalogueLessons()
    {
        App.Start();
        Assert.True(App.Active("ruleObj"));
        // Fetched before accepting, so the label can still be checked after loading hides it.
        Text loading = App.Find("loadingTxt").GetComponent<Text>();
        App.Click("btnAccept");
        Assert.False(App.Active("ruleObj"));
        App.Until(() => App.Active("btnStart"));
        Assert.False(loading.gameObject.activeSelf);
        // The label keeps its last progress text after hiding, so the pattern still matches.
        Assert.Matches(@"^Loading \d+%$", loading.text);
        // The start button should appear only after every listed resource is marked downloaded.
        Assert.All(ResourceManager.Instance.resourceList, r => Assert.True(r.downloaded));
        App.Click("btnStart");
        Assert.True(App.Active("PictureLiteracyUI(Clone)"));
        Assert.False(App.Active("LoadingUI(Clone)"));
        Assert.Equal("我和家", App.Text("PictureLiteracyItem(Clone)/nameText"));
        Assert.NotNull(App.Find("PictureLiteracyItem(Clone)/icon").GetComponent<Image>().sprite);
        Assert.True(App.Find("AudioManager/Indexwelcome(Clone)").GetComponent<AudioSource>().isPlaying);
        // The next start, on the same data folder, skips the terms.
        Player.Reset();
        Player.LoadScene("Scenes/Main");
        App.Frames(2);
        Assert.True(App.Active("loadingTxt"));
        Assert.False(App.Active("ruleObj"));
        App.Until(() => App.Active("btnStart"));
    }

    [Fact]
    public void CancellingTheTermsQuits()
    {
        App.Start();
        App.Click("btnCancel");
        Assert.True(Player.HasQuit);
    }

    [Fact]
    public void FailedConfigOffersRetryThatLoadsOnceTheServerIsBack()
    {
        App.StartServer();
        App.Start(server: false); // SERVER_URL now names a closed port
        App.Until(() => App.Active("btnRetry"));
        Assert.Equal("网络信号差, 请点击按钮重新加载!", App.Text("loadingTxt"));
        Assert.False(App.Active("btnStart"));
        // The server is running again, so the retry's request can succeed.
        App.StartServer();
        App.Click("btnRetry");
        Assert.False(App.Active("btnRetry"));
        App.Until(() => App.Active("btnStart"));
    }
}
