/*
 * Login screen with two buttons. The login button hides this page and hands off to SDKManager's
 * WeChat login, and the rule button opens the user-rule popup. A private helper builds a fixed
 * user-info JSON object and passes it straight to the login callback, skipping the SDK.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class LoginPage : MonoBehaviour
{
    [SerializeField]
    private Button btnWechatLogin;
    [SerializeField]
    private Button btnRule;
    
    private void Awake ()
    {
        btnWechatLogin.onClick.AddListener(OnBtnSubmitClick);
        btnRule.onClick.AddListener(OnBtnRuleClick);
    }

    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
    }

    private void OnBtnSubmitClick()
    {
        // The page is hidden before the SDK call, so it stays hidden whatever the login result;
        // nothing in this class shows it again.
        this.gameObject.SetActive(false);
        SDKManager.Instance.LoginWeChat();
    }

    private void OnBtnRuleClick()
    {
        // The popup's Init is called right after ShowPopupUI returns it, so the popup object needs
        // a PopupUserRuleUI component.
        UIManager.Instance.ShowPopupUI(PopupUI.PopupUserRuleUI).GetComponent<PopupUserRuleUI>().Init();
    }

    private void UnityEditorFakeLogin()
    {
        string openid = "test_openid_0001";
        string nickname = "测试用户";
        string sex = "男";
        string province = "province";
        string city = "SHA";
        string country = "CHINA";
        string headimgurl = "http://avatar.example/head/132";
        string privilege = "privilege";
        string unionid = "unionid";

        // Builds the same shape of result as the SDK callback receives: openid, nickname, sex,
        // province, city, country, avatar URL, privilege and unionid, all as strings.
        JSONNode jsonNode = new JSONClass();

        jsonNode.Add("openid", openid);
        jsonNode.Add("nickname", nickname);
        jsonNode.Add("sex", sex);
        jsonNode.Add("province", province);
        jsonNode.Add("city", city);
        jsonNode.Add("country", country);
        jsonNode.Add("headimgurl", headimgurl);
        jsonNode.Add("privilege", privilege);
        jsonNode.Add("unionid", unionid);

        SDKManager.Instance.LoginCallBackGetUserInfo(jsonNode);
    }
}
