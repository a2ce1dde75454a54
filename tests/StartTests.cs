using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsTermsThenHomeWithCatalogueLessons()
    {
        App.Start();
        Assert.True(App.Active("ruleObj"));
        App.Click("btnAccept");
        Assert.False(App.Active("ruleObj"));
        App.Until(() => App.Active("btnStart"));
        App.Click("btnStart");
        Assert.True(App.Active("PictureLiteracyUI(Clone)"));
        Assert.False(App.Active("LoadingUI(Clone)"));
        Assert.Equal("我和家", App.Text("PictureLiteracyItem(Clone)/nameText"));
    }
}
