/*
 * Purchase popup for one item. SetPayData fills in the icon, name and price and stores the item
 * and a callback, which are later passed unchanged to the WeChat payment request. A user whose
 * info is not loaded is sent to the settings screen with a login event instead, and the monthly
 * button redirects to the VIP page.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopupBuyItem : MonoBehaviour
{
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private Text itemNameText;
    [SerializeField]
    private Text priceText;
    [SerializeField]
    private Text descText;
    [SerializeField]
    private Button btnMonthly;
    [SerializeField]
    private Button btnWeChatBuy;
    [SerializeField]
    private Button btnClose;
    private BaseObject _baseItemObject;
    private Action _callBack;

    private void Awake()
    {
        btnMonthly.onClick.AddListener(OnBtnMonthlyClick);
        btnWeChatBuy.onClick.AddListener(OnBtnWeChatBuyClick);
        btnClose.onClick.AddListener(OnBtnCloseClick);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Must be called before the buy button is pressed, since the payment request uses the stored
    /// item; the item name fills both the name and description texts.
    /// </summary>
    public void SetPayData(ref BaseObject data, Action callBack)
    {
        _baseItemObject = data;
        _callBack = callBack;

        itemIcon.sprite = data.iconResourceData.picture;
        descText.text = data.name;
        itemNameText.text = data.name;
        priceText.text = data.cost + "元";
    }

    private void OnBtnMonthlyClick()
    {
        OnBtnCloseClick();

        UIManager.Instance.ShowUI(UIMenu.SettingUI);
        UIManager.Instance.ShowPopupUI(PopupUI.PopupVipPage);
    }

    private void OnBtnWeChatBuyClick()
    {
        if (!UsersManager.Instance.IsUserInfoLoaded)
        {
            OnBtnCloseClick();

            UIManager.Instance.ShowUI(UIMenu.SettingUI);
            EventManager.SendEvent(EventSignal.NeedLogin);
        }
        else
        {
            // The false argument and _callBack go to the SDK as they are, and the popup stays open
            // on this path.
            SDKManager.Instance.SendPayItemRequest(_baseItemObject, false, _callBack);
        }
    }

    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupBuyItem);
    }
}
