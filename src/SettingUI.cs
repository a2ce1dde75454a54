/*
 * Settings screen that shows the user's login state, VIP buttons and point total, and opens its
 * sub pages or popups from buttons. OnEnable sets login and logout buttons from UsersManager and,
 * when a user is loaded, refreshes their info; Update then keeps the VIP buttons and the point
 * label in step every frame. The NeedLogin and Share events raised elsewhere open the login page
 * and the share popup through the same handlers the buttons use. Sub pages are plain GameObjects
 * switched on here and all switched off by CLoseAllPage.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingUI : MonoBehaviour {
    [SerializeField]
    private Button btnBack;

    [SerializeField]
    private Button btnLogin;

    [SerializeField]
    private Button btnLoginout;

    [SerializeField]
    private Button btnExchange;

    [SerializeField]
    private Button btnVip;

    [SerializeField]
    private Button btnReVip;

    [SerializeField]
    private Button btnUserInfo;

    [SerializeField]
    private Button btnTime;

    [SerializeField]
    private Button btnDownLoad;

    [SerializeField]
    private Button btnHistroy;

    [SerializeField]
    private Button btnLike;

    [SerializeField]
    private Button btnShare;

    [SerializeField]
    private Button btnSuggest;

    [SerializeField]
    private Button btnContactUs;

    [SerializeField]
    private Button btnRedeemCode;

    [SerializeField]
    private GameObject timePage;

    [SerializeField]
    private GameObject loginPage;

    [SerializeField]
    private GameObject userInfoPage;

    [SerializeField]
    private GameObject redeemPage;

    [SerializeField]
    private GameObject contactPage;

    [SerializeField]
    private GameObject contactUsPage;

    [SerializeField]
    private VIPContent vipContent;

    [SerializeField]
    private Text txtPoint;

    /// <summary>
    /// Starts at -1 so the first Update rewrites the label unless the point count is also -1.
    /// </summary>
    private int m_currentPoint = -1;

    void Awake() {
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnVip.onClick.AddListener(OnBtnVipClick);
        btnReVip.onClick.AddListener(OnBtnVipClick);
        btnLogin.onClick.AddListener(OnBtnLoginClick);
        btnLoginout.onClick.AddListener(OnBtnLogOutClick);
        btnExchange.onClick.AddListener(OnBtnExchangeClick);
        btnTime.onClick.AddListener(OnBtnTimeClick);
        btnDownLoad.onClick.AddListener(OnBtnDownLoadClick);
        btnHistroy.onClick.AddListener(OnBtnHistoryClick);
        btnLike.onClick.AddListener(OnBtnLikeClick);
        btnShare.onClick.AddListener(OnBtnShareClick);
        btnSuggest.onClick.AddListener(OnBtnSuggestClick);
        btnContactUs.onClick.AddListener(OnBtnContactUsClick);
        btnRedeemCode.onClick.AddListener(OnBtnRedeemCodeClick);
        btnUserInfo.onClick.AddListener(OnBtnUserInfoClick);
        // Logout and exchange start hidden; OnEnable sets logout by login state, while exchange is
        // never shown again in this class.
        btnLoginout.gameObject.SetActive(false);
        // Registering in Awake means the events reach this screen from its first activation on.
        EventManager.RegisterEvent(this, EventSignal.NeedLogin, OnPopupLoginUI);
        EventManager.RegisterEvent(this, EventSignal.Share, OnPopupShareUI);
        btnExchange.gameObject.SetActive(false);
    }

	// Use this for initialization
	void Start () {
	}

    void OnEnable() {
        btnLogin.gameObject.SetActive(!UsersManager.Instance.IsUserInfoLoaded);
        btnLoginout.gameObject.SetActive(UsersManager.Instance.IsUserInfoLoaded);
        // Hidden on each enable; Update shows it again on the next frame when the user is a VIP.
        btnReVip.gameObject.SetActive(false);
        if (UsersManager.Instance.IsUserInfoLoaded) {
            UpdateUserInfo();
            // Local info is shown first, then a fresh user info request is sent for the same
            // openid.
            SDKManager.Instance.SendGetUserInfoRequest(UsersManager.Instance.userVo.openid, string.Empty);
        }
        txtPoint.text = "当前积分: " + UsersManager.Instance.point;
        // Enabled only when the point count is at least ConfigKeys.EXCHANGE_POINT, and the check
        // is repeated only on the next enable.
        btnExchange.interactable = UsersManager.Instance.point >= ConfigKeys.EXCHANGE_POINT;
    }
	
	// Update is called once per frame
	void Update () {
        // With a user object, btnVip is shown only to non-VIP users and btnReVip is shown for VIP
        // users; Update never hides btnReVip, so only OnEnable and logout do.
        if (UsersManager.Instance.userVo != null) {
            btnVip.gameObject.SetActive(!UsersManager.Instance.userVo.isVip);
            if (UsersManager.Instance.userVo.isVip) {
                btnReVip.gameObject.SetActive(true);
            }
        }
        // The label text is written only when the point count has changed since the last frame.
        if (m_currentPoint != UsersManager.Instance.point) {
            m_currentPoint = UsersManager.Instance.point;
            txtPoint.text = "当前积分: " + m_currentPoint;
        }
	}

    private void OnBtnBackClick() {
        UIManager.Instance.ShowUI(UIMenu.PictureLiteracyUI);
    }

    /// <summary>
    /// The BaseObject parameter matches the event callback signature and is ignored.
    /// </summary>
    private void OnPopupLoginUI(BaseObject arg = null) {
        OnBtnLoginClick();
    }

    private void OnPopupShareUI(BaseObject arg = null) {
        OnBtnShareClick();
    }

    private void OnBtnLoginClick() {
        loginPage.SetActive(true);
        
    }

    /// <summary>
    /// Button states are reset here at once rather than waiting on Update, which changes nothing
    /// once userVo is cleared.
    /// </summary>
    private void OnBtnLogOutClick() {
        btnLogin.gameObject.SetActive(true);
        btnLoginout.gameObject.SetActive(false);
        UsersManager.Instance.Logout();
        SDKManager.Instance.SetOpenId(string.Empty);
        vipContent.ClearUserInfo();
        btnReVip.gameObject.SetActive(false);
        btnVip.gameObject.SetActive(true);
    }

    private void OnBtnExchangeClick() {
        UIManager.Instance.ShowPopupUI(PopupUI.PopupSubmitAddress);
    }

    private void OnBtnVipClick() {
        UIManager.Instance.ShowPopupUI(PopupUI.PopupVipPage);
    }

    private void OnBtnTimeClick() {
        timePage.SetActive(true);
    }

    private void OnBtnDownLoadClick() {
        UIManager.Instance.ShowPopupUI(PopupUI.PopupOrderListUI);
    }

    private void OnBtnHistoryClick() {
        UIManager.Instance.ShowUI(UIMenu.HistoryUI);
    }

    private void OnBtnLikeClick() {

    }

    private void OnBtnShareClick() {
        UIManager.Instance.ShowPopupUI(PopupUI.PopupSharePage);
    }

    private void OnBtnSuggestClick() {
        contactPage.SetActive(true);
    }

    private void OnBtnContactUsClick() {
        contactUsPage.SetActive(true);
    }

    private void OnBtnRedeemCodeClick() {
        // Redeeming requires a loaded user; otherwise the login page opens instead.
        if (UsersManager.Instance.IsUserInfoLoaded) {
            redeemPage.SetActive(true);
        }
        else {
            OnBtnLoginClick();
        }
    }

    private void OnBtnUserInfoClick() {
        userInfoPage.SetActive(true);
    }

    /// <summary>
    /// Switches off all six sub pages.
    /// </summary>
    public void CLoseAllPage() {
        timePage.SetActive(false);
        loginPage.SetActive(false);
        redeemPage.SetActive(false);
        contactPage.SetActive(false);
        userInfoPage.SetActive(false);
        contactUsPage.SetActive(false);
    }

    /// <summary>
    /// Reads userVo directly, so it needs a user object to be present.
    /// </summary>
    public void UpdateUserInfo() {
        var userInfo = UsersManager.Instance.userVo;
        vipContent.SetUserInfo(userInfo.headimgurl, userInfo.nickname);
        btnLogin.gameObject.SetActive(!UsersManager.Instance.IsUserInfoLoaded);
        btnLoginout.gameObject.SetActive(UsersManager.Instance.IsUserInfoLoaded);
        // Reopens the VIP popup when its static flag asks for it.
        if (PopupVipPage.NeedReopenUI) {
            OnBtnVipClick();
        }
    }
}
