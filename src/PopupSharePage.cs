/*
 * Offers two WeChat share actions through SDKManager once user info is loaded. Without loaded user
 * info, either button closes the popup and sends a NeedLogin event instead of sharing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupSharePage : MonoBehaviour
{
    [SerializeField]
    private Button btnShareFriend;
    [SerializeField]
    private Button btnSharePYQ;
    [SerializeField]
    private Button btnClose;


    void Awake()
    {
        btnShareFriend.onClick.AddListener(OnBtnShareFriendClick);

        btnSharePYQ.onClick.AddListener(OnBtnSharePYQClick);

        btnClose.onClick.AddListener(OnBtnCloseClick);
    }

    void Start()
    {
    }

    void Update()
    {

    }

    private void OnBtnShareFriendClick()
    {
        if (UsersManager.Instance.IsUserInfoLoaded)
            SDKManager.Instance.ShareWeChatFriend();
        else
        {
            // The popup is closed before NeedLogin is sent, in both share handlers.
            OnBtnCloseClick();
            EventManager.SendEvent(EventSignal.NeedLogin,null,true);
        }
    }

    private void OnBtnSharePYQClick()
    {
        if (UsersManager.Instance.IsUserInfoLoaded)
            SDKManager.Instance.ShareWeChatPYQ();
        else
        {
            OnBtnCloseClick();
            EventManager.SendEvent(EventSignal.NeedLogin, null,true);
        }
    }

    /// <summary>
    /// Shared close handler; it only closes the popup and sends no resume event.
    /// </summary>
    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupSharePage);
    }



}
