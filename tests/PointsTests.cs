/*
 * Checks how tracing a word card awards points, both online and offline. Stroke presses the mouse,
 * drags and releases it. Trace opens word card i, traces it, confirms, and returns the outcome as
 * "+N total stars" for the assertions to compare.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PointsTests
{
    internal static void Stroke()
    {
        // Frames run between pointer changes so that the drawing code sees the press, the move and
        // the release in separate frames.
        Input.SetMouse(new Vector3(960, 540, 0), true);
        App.Frames(2);
        Input.SetMouse(new Vector3(990, 560, 0), true);
        App.Frames(2);
        Input.SetMouse(new Vector3(990, 560, 0), false);
        App.Frames(1);
    }

    // Traces the word card Word_i of the playing item: the "+N" shown (if any), the points popup's total and stars.
    static string Trace(int i)
    {
        App.Click("Word_" + i);
        App.Until(() => App.Active("baseWordPicture"), 30);
        Stroke();
        App.Click("btnOk");
        App.Until(() => App.Active("PopupPointUI(Clone)"), 30);
        string plus = "";
        // The +N popup is polled for at most half a second of wall-clock time. When no award is
        // given it never appears, plus stays empty, and the returned string begins with a space.
        for (var end = System.DateTime.Now.AddSeconds(0.5); plus == "" && System.DateTime.Now < end; App.Frames(1))
            if (App.Active("PopupJiFenUI(Clone)")) plus = App.Text("txtJiFen");
        // Stars are counted over star_0 to star_4.
        string shown = plus + " " + App.Text("PopupPointUI(Clone)/txtPoint") + " " + Enumerable.Range(0, 5).Count(s => App.Active("star_" + s));
        App.Click("PopupPointUI(Clone)/btnClose");
        return shown;
    }

    [Fact]
    public void OnlinePointsAddOncePerCharacterAndShowInPopupAndSettings()
    {
        // o_user_1 starts with 150 points on the server, the same value the exchange test in
        // SettingsTests waits for.
        App.Home("o_user_1");
        App.Settings();
        App.SignIn();
        App.Click("SettingUI(Clone)/btnBack");
        LessonTests.OpenLesson(1);
        // The first trace adds 5 (150 + 5 = 155) with five stars. Tracing the same character again
        // awards nothing, and the total stays the same.
        Assert.Equal("+5 155 5", Trace(0));
        Assert.Equal(" 155 5", Trace(0));
        App.Settings();
        Assert.Equal("当前积分: 155", App.Text("SettingUI(Clone)/txtPoint"));
    }

    [Fact]
    public void OfflinePointsKeptOncePerCharacterThenSentOnSignIn()
    {
        App.Home("o_user_1");
        LessonTests.OpenLesson(1);
        // While not signed in, the award starts from zero: 0 + 5 = 5. It is kept in PlayerPrefs
        // both as the total and as a list entry, c15=5, for the traced character.
        Assert.Equal("+5 5 5", Trace(0));
        Assert.Equal(" 5 5", Trace(0));
        Assert.Equal(5, PlayerPrefs.GetInt("pridarel_point"));
        Assert.Equal("c15=5", PlayerPrefs.GetString("pridarel_pointList"));
        App.Click("WatchItemAdsUI(Clone)/btnBack");
        App.Settings();
        App.SignIn();
        // Signing in sends the kept points (150 + 5 = 155) and removes the pending list.
        App.Until(() => UsersManager.Instance.point == 155);
        Assert.False(PlayerPrefs.HasKey("pridarel_pointList"));
        // An award after the offline points were sent still shows its "+N".
        App.Click("SettingUI(Clone)/btnBack");
        LessonTests.OpenLesson(1);
        // Another character traced after that adds 5 more (155 + 5 = 160) and shows its +5.
        Assert.Equal("+5 160 5", Trace(1));
    }
}
