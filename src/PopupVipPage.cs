/*
 * Lets the user pick a VIP plan with toggles, accept the terms and pay through SDKManager. On
 * enable it labels one toggle per plan from UsersManager, hides the extra toggles and shows the
 * first plan's price. Confirm is interactable only while the btnAccept object is active, and the
 * accept and unaccept buttons switch that object on and off. Without loaded user info, confirm
 * opens the settings UI, sends NeedLogin and sets the static NeedReopenUI flag instead of paying.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class PopupVipPage : MonoBehaviour
{
    public static bool NeedReopenUI = false;

    //确认购买
    [SerializeField]
    private Button btnConfirm;
    [SerializeField]
    private Button btnClose;

    //同意协议
    [SerializeField]
    private Button btnAccept;
    //不同意协议.
    [SerializeField]
    private Button btnUnAccept;

    [SerializeField]
    private Toggle[] toggleList;

    [SerializeField]
    private Text totalText;
    [SerializeField]
    private Text[] labelTextList;


    private float addVipTime;


    private VipInfo m_currentVipInfo;

    void Awake()
    {

        btnConfirm.onClick.AddListener(OnBtnConfirmClick);
        btnClose.onClick.AddListener(OnBtnCloseClick);

        btnAccept.onClick.AddListener(OnBtnAcceptClick);
        btnUnAccept.onClick.AddListener(OnBtnUnAcceptClick);

        // With btnAccept hidden at start, confirm stays disabled until btnUnAccept is clicked;
        // later enables do not reset this state.
        btnAccept.gameObject.SetActive(false);

        //默认时间.
        addVipTime = ConfigKeys.ONE_MONTH_SECONDS;

        for (int i = 0; i < toggleList.Length; i++)
        {
            Toggle toggle = toggleList[i];
            toggle.onValueChanged.AddListener(delegate(bool value)
            {
                OnToggleClick(toggle, value);
            });

        }

        toggleList[0].isOn = true;
    }


    void Start()
    {

    }

    void OnEnable()
    {
        CheckAcceptState();


        //显示会员类型
        List<VipInfo> list = UsersManager.Instance.vipInfoList;
        // The loop runs over the labels but also indexes toggleList, so toggleList must be at
        // least as long as labelTextList.
        for (int i = 0; i < labelTextList.Length; i++)
        {
            if (i < list.Count)
            {
                labelTextList[i].text = list[i].vipDescPrice;
            }
            toggleList[i].gameObject.SetActive(i < list.Count);
        }

        

        m_currentVipInfo = list[0];
        totalText.text = m_currentVipInfo.vipPrice;
    }

    void Update()
    {

    }

    private void OnToggleClick(Toggle toggle, bool isSwitch)
    {

        int index = 0;
        // Maps the toggle's object name to a plan index; an unrecognized name falls back to 0.
        switch (toggle.name)
        {
            case "Toggle":
                index = 0;
                break;
            case "Toggle1":
                index = 1;
                break;
            case "Toggle2":
                index = 2;
                break;
            case "Toggle3":
                index = 3;
                break;
            case "Toggle4":
                index = 4;
                break;
        }

        if (index < UsersManager.Instance.vipInfoList.Count)
        {
            m_currentVipInfo = UsersManager.Instance.vipInfoList[index];
            // Duration is a whole number of months in seconds: a plan with vipTime 3 gives three
            // times ONE_MONTH_SECONDS.
            addVipTime = ConfigKeys.ONE_MONTH_SECONDS * m_currentVipInfo.vipTime;
            totalText.text = m_currentVipInfo.vipPrice;
        }

    }



    private void OnBtnConfirmClick()
    {
        //没有登录,打开设置界面．
        if (!UsersManager.Instance.IsUserInfoLoaded)
        {
            OnBtnCloseClick();

            //打开设置界面登录界面, 并且打开本界面．
            UIManager.Instance.ShowUI(UIMenu.SettingUI);

            EventManager.SendEvent(EventSignal.NeedLogin);
            // Set after OnBtnCloseClick because that call clears it; reversing the order would
            // leave the flag false.
            NeedReopenUI = true;
            return;
        }

        BaseObject baseVo = new BaseObject();
        baseVo.id = m_currentVipInfo.id;
        baseVo.cost = m_currentVipInfo.price;
        baseVo.name = m_currentVipInfo.title;
        // The popup closes right after the request is sent; VIP status is checked again and saved
        // only in the success callback.
        SDKManager.Instance.SendPayItemRequest(baseVo, true, OnBuyVipSuccess);

        OnBtnCloseClick();
    }

    private void OnBuyVipSuccess()
    {
        UsersManager.Instance.CheckVip();

        UsersManager.Instance.Save();
    }

    public void OnBtnRuleClick(int type)
    {
        GameObject go = UIManager.Instance.ShowPopupUI(PopupUI.PopupUserRuleUI);
        // Opens the agreement popup and passes type straight to Init: 0 for use, 1 for VIP, 2 for
        // privacy.
        go.GetComponent<PopupUserRuleUI>().Init(type);
    }

    private void OnBtnAcceptClick()
    {
        btnUnAccept.gameObject.SetActive(true);
        btnAccept.gameObject.SetActive(false);
        CheckAcceptState();
    }

    private void OnBtnUnAcceptClick()
    {
        btnAccept.gameObject.SetActive(true);
        btnUnAccept.gameObject.SetActive(false);
        CheckAcceptState();
    }

    private void CheckAcceptState()
    {
        btnConfirm.interactable = btnAccept.gameObject.activeSelf;
    }

    private void OnBtnCloseClick()
    {
        NeedReopenUI = false;
        // The next opening shows the first plan's price, so its toggle is checked again here.
        toggleList[0].isOn = true;

        UIManager.Instance.ClosePopupUI(PopupUI.PopupVipPage);
    }



}
