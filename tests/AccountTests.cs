// WeChat sign-in and sign-out, VIP state, the VIP page, redeem codes and the order list.
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The string given to SettingsTests.Settings is the WeChat openid the tests sign in as; a test
/// switches users by changing the WECHAT_OPENID variable before signing in again.
/// </summary>
public class AccountTests
{
    /// <summary>
    /// The avatar image's sprite is named touxiang until a downloaded avatar replaces it, so the
    /// tests compare its name to wait for the download and to check sign-out.
    /// </summary>
    static Sprite Avatar() => App.Find("vipContent/headImage").GetComponent<Image>().sprite;

    static bool On(string name) => App.Find(name).GetComponent<Toggle>().isOn;

    /// <summary>
    /// Reads only the confirm button's interactable flag, which follows the agreement choice, not
    /// whether the page is open.
    /// </summary>
    static bool Confirmable() => App.Find("btnConfirm").GetComponent<Button>().interactable;

    /// <summary>
    /// Expected expiry as the app shows it: UTC now plus 90 days, converted to a local date and
    /// formatted yyyy-MM-dd.
    /// </summary>
    static string In90Days() => DateTimeOffset.UtcNow.AddDays(90).ToLocalTime().ToString("yyyy-MM-dd");

    static string Message()
    {
        // Find sees only active objects, so the popup must be shown before its text can be read.
        App.Until(() => App.Active("PopupMessage(Clone)"));
        string text = App.Text("txtMessage");
        // Closing the popup before returning keeps it from hiding the next message, which the
        // redeem loop waits for in the same way.
        App.Click("PopupMessage(Clone)/btnClose");
        return text;
    }

    // CHECK_VIP code 1 (o_user_1) and code 0 (o_user_2); sign-out forgets the profile and the avatar.
    [Fact]
    public void SignInShowsProfileAndVipSignOutClearsThem()
    {
        SettingsTests.Settings("o_user_1");
        App.SignIn();
        Assert.Equal("小明", App.Text("vipContent/nameText"));
        // The name is checked right after sign-in, but points and avatar arrive later, so the test
        // waits for both before taking the first avatar.
        App.Until(() => App.Text("txtPoint") == "当前积分: 150" && Avatar().name != "touxiang");
        Sprite first = Avatar();
        // Extra frames let any late answers change the buttons before their visibility is checked.
        App.Frames(10);
        Assert.True(App.Active("btnLoginout") && App.Active("btnVip"));
        Assert.False(App.Active("btnLogin") || App.Active("btnReVip") || App.Active("vipTitleIcon"));
        App.Click("btnLoginout");
        Assert.Equal(("", "touxiang", "当前积分: 0"), (App.Text("vipContent/nameText"), Avatar().name, App.Text("txtPoint")));
        Assert.True(App.Active("btnLogin") && UsersManager.Instance.userVo == null);
        Environment.SetEnvironmentVariable("WECHAT_OPENID", "o_user_2");
        App.SignIn();
        Assert.Equal("小红", App.Text("vipContent/nameText"));
        App.Until(() => App.Active("btnReVip") && Avatar().name != "touxiang");
        // A new sprite object, not the first user's, shows that the avatar was fetched again
        // rather than kept.
        Assert.NotSame(first, Avatar());
        Assert.True(!App.Active("btnVip") && App.Active("vipTitleIcon"));
        // The expected date assumes this user's membership ends 90 days from today.
        Assert.Equal("到期时间:" + In90Days(), App.Text("txtVipExpireDate"));
    }

    // Plans come from the server (cheapest first); confirm needs the agreement; the total follows the plan.
    [Fact]
    public void VipPageAgreementAndPlanChoice()
    {
        SettingsTests.Settings();
        App.Click("btnVip");
        // Only two plans come from the server, the monthly one first, and the total starts at its
        // price.
        Assert.Equal("月度会员  12元", App.Text("Plans/Toggle/Label"));
        Assert.Equal("年度会员  98元", App.Text("Plans/Toggle2/Label"));
        Assert.False(App.Active("Plans/Toggle3"));
        Assert.Equal("合计: 12元", App.Text("totalText"));
        // Confirm starts disabled; clicking btnUnAccept enables it and clicking btnAccept disables
        // it again.
        Assert.False(Confirmable());
        App.Click("btnUnAccept");
        Assert.True(Confirmable());
        App.Click("btnAccept");
        Assert.False(Confirmable());
        App.Toggle("Toggle2", true);
        Assert.Equal("合计: 98元", App.Text("totalText"));
        // Toggle1 is a third, 30元 choice outside Plans; checking it unchecks Toggle2, so the two
        // share a toggle group.
        App.Toggle("Toggle1", true);
        Assert.Equal("合计: 30元", App.Text("totalText"));
        Assert.False(On("Toggle2"));
        // Reopened, the page starts on the first plan, its toggle checked.
        App.Click("PopupVipPage(Clone)/btnClose");
        App.Click("btnVip");
        Assert.Equal("合计: 12元", App.Text("totalText"));
        // Plans/Toggle is the first plan's toggle; Toggle1 stays unchecked after the page is
        // reopened.
        Assert.True(On("Plans/Toggle") && !On("Toggle1"));
    }

    [Fact]
    public void VipConfirmSignsInFirstThenUnpaidPayShowsMessage()
    {
        SettingsTests.Settings("o_user_1");
        App.Click("btnVip");
        App.Click("btnUnAccept");
        App.Click("btnConfirm");
        // Confirming while signed out closes the VIP page and asks for WeChat sign-in; the page
        // reopens once sign-in finishes.
        Assert.False(App.Active("PopupVipPage(Clone)"));
        App.Click("btnWechatLogin");
        App.Until(() => App.Active("PopupVipPage(Clone)"));
        App.Toggle("Toggle1", true);
        App.Click("btnConfirm");
        Assert.Equal(ConfigKeys.PAY_ERROR, Message());
        Assert.False(App.Active("PopupVipPage(Clone)"));
        Assert.False(UsersManager.Instance.IsVip);
    }

    [Fact]
    public void RedeemCodeGivesMonthsOnce()
    {
        SettingsTests.Settings("o_user_1");
        App.SignIn();
        App.Click("btnRedeemCode");
        // KID3M0003 is worth three months; reusing it and an unknown code must give two different
        // messages.
        App.Type("txtRedeemCode", "KID3M0003");
        App.Click("redeemPage/btnSubmit");
        Assert.Equal("兑换成功，获得3个月会员", Message());
        Assert.False(App.Active("redeemPage"));
        App.Until(() => App.Active("btnReVip"));
        Assert.Equal(3, UsersManager.Instance.userVo.vipTimeMonth);
        foreach (string code in new[] { "KID3M0003", "NOSUCHCODE" })
        {
            App.Click("btnRedeemCode");
            App.Type("txtRedeemCode", code);
            App.Click("redeemPage/btnSubmit");
            Assert.Equal(code == "KID3M0003" ? "兑换码已被使用" : "兑换码无效", Message());
        }
        // The redeemed membership is the order list's membership row, at no price.
        App.Until(() => UsersManager.Instance.orderList.Count == 1);
        App.Click("btnDownLoad");
        // Three months appear as 季度会员, expiring 90 days from today, at a price of 0元.
        Assert.StartsWith("会员类型 : 季度会员,  到期时间 : " + In90Days() + ",  价格 : 0元", App.Text("content/item(Clone)/Text"));
    }

    // A paid membership (the test switches the pay stand-in to paid) is listed once per opening.
    [Fact]
    public void OrderListShowsThePaidMembership()
    {
        SettingsTests.Settings("o_user_1");
        App.SignIn();
        App.Click("btnDownLoad");
        // A new user's list has no item rows.
        Assert.False(App.Active("PopupOrderListUI(Clone)/content/item(Clone)"));
        App.Click("PopupOrderListUI(Clone)/btnClose");
        com.pridarel.pictureliteracy.MainActivity.answerPaid = true;
        App.Click("btnVip");
        App.Click("btnUnAccept");
        App.Toggle("Toggle1", true);
        App.Click("btnConfirm");
        App.Until(() => App.Active("btnReVip"));
        // Leaves settings and comes back through the parental gate before waiting for the order
        // list to hold the one order.
        App.Click("SettingUI(Clone)/btnBack");
        App.Click("btnSetting");
        App.PassGate();
        App.Until(() => UsersManager.Instance.orderList.Count == 1);
        // Each opening must show the same two children under content, so reopening the list adds
        // no duplicate rows.
        for (int i = 0; i < 2; i++)
        {
            App.Click("btnDownLoad");
            Assert.Equal(2, App.Find("PopupOrderListUI(Clone)/content").transform.childCount);
            Assert.StartsWith("会员类型 : 季度会员,  到期时间 : " + In90Days() + ",  价格 : 30元",
                App.Text("content/item(Clone)/Text"));
            App.Click("PopupOrderListUI(Clone)/btnClose");
        }
    }
}
