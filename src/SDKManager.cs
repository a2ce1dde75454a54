/*
 * Connects the Unity app to WeChat login, sharing and payment through an Android Java object. It
 * also passes the results on to the game server and to the UsersManager, GlobalConfig and
 * UIManager singletons. In the login flow, LoginCallBackGetAcTokenFromJava stores the openid and
 * token and asks the server for user data, and OnGetUserInfoResp routes the reply to order-list or
 * profile handling. In the purchase flow, SendPayItemRequest saves the item, VIP flag and callback
 * in fields, records a pending order in UsersManager and sends PRE_PAY; OnGetPrePayCallBackResp
 * signs the reply and calls PayWeChat, and PayCallBackFromJava later reads those fields to finish
 * the purchase. Init must run first, because the Java-facing methods do nothing while androidObj
 * is null.
 */
using UnityEngine;
using UnityEngine.UI;
using BestHTTP.Extensions;
using SimpleJSON;
using System;

public class SDKManager : MonoBehaviour
{
    /// <summary>
    /// Filled in lazily by Instance, which attaches the component to the GameObject holding
    /// AppMain; it stays null if no AppMain exists in the scene.
    /// </summary>
    private static SDKManager s_pInstance = null;
    /// <summary>
    /// Every access after the first returns the same component; callers get null when no AppMain is
    /// present.
    /// </summary>
    public static SDKManager Instance
    {
        get
        {
            if (s_pInstance == null )
            {
                AppMain main = GameObject.FindObjectOfType<AppMain>();
                if(main != null)
                {
                    s_pInstance = main.gameObject.AddComponent<SDKManager>();
                }
            }
            return s_pInstance;
        }
    }
    public const string APP_ID = "YOUR_WECHAT_APP_ID";
    public const string APP_TOKEN = "YOUR_WECHAT_APP_TOKEN";
    public const string APP_KEY = "YOUR_WECHAT_PAY_API_KEY";
    public const string PARTNER_ID = "YOUR_WECHAT_PAY_MCH_ID";
    private const string WECHAT_PAY_SUCCESS = "SUCCESS";
    private const string WECHAT_PAY_MESSAGE = "OK";

    private string m_openId;
    private string m_token;

    /// <summary>
    /// _isBuyVip, _currentBuyItemData and _callBack are written by SendPayItemRequest and read by
    /// PayCallBackFromJava, so starting a second purchase before the first reports back overwrites
    /// them.
    /// </summary>
    private bool _isBuyVip;
    private BaseObject _currentBuyItemData;
    private Action _callBack;

    private AndroidJavaClass androidClass;
    /// <summary>
    /// Stays null until Init runs; every share, login and pay method checks it and silently does
    /// nothing while it is null.
    /// </summary>
    private AndroidJavaObject androidObj;

    public void Init()
    {
        androidClass = new AndroidJavaClass("com.pridarel.pictureliteracy.MainActivity");
        // Gets the activity's singleton through its static getInstance, then registers the app id
        // and token with the Java-side WeChat setup.
        androidObj = androidClass.CallStatic<AndroidJavaObject>("getInstance");
        androidObj.Call("InitWechat", APP_ID, APP_TOKEN);
        Debug.Log("androidObj :: " + androidObj.ToString() + "--appid--" + SDKManager.APP_ID);
    }

    //============微信登录
    public void SetOpenId(string open_id)
    {
        // A non-empty openid makes LoginCallBackGetAcTokenFromJava ignore any later login result,
        // and this setter is the only way shown to reset it.
        m_openId = open_id;
    }

    public void LoginWeChat()
    {
        if (androidObj != null)
        {
            androidObj.Call("LoginWechat");
        }
    }

    public void ShareWeChatFriend()
    {
        // The integer selects the share target: ShareWeChatFriend passes 0 and ShareWeChatPYQ
        // passes 1, and both send the current openid.
        if (androidObj != null)
            androidObj.Call("ShareWechat", 0, m_openId);
    }

    public void ShareWeChatPYQ()
    {
        if (androidObj != null)
            androidObj.Call("ShareWechat", 1, m_openId);
    }

    public void ShareWeChatMiniProgram()
    {
        if (androidObj != null)
            androidObj.Call("ShareMiniProgram");
    }

    //支付
    public void PayWeChat(
        string partner_id,
        string prepay_id,
        string nonce_str,
        string time_stamp,
        string package_value,
        string sign)
    {
        if (androidObj != null)
        {
            // Receives the six values signed in OnGetPrePayCallBackResp, passed unchanged in the
            // same order.
            androidObj.Call("PayWechat",
                partner_id,
                prepay_id,
                nonce_str,
                time_stamp,
                package_value,
                sign
                );
        }
    }

    /// <summary>
    /// 登录回调
    /// </summary>
    public void LoginCallBackGetAcTokenFromJava(string json)
    {
        if (json == null) { return; }
        // Only the first login result is used; once an openid is known, later results return here
        // before any parsing or request.
        if (!string.IsNullOrEmpty(m_openId)) { return; }
        Debug.Log("LoginCallBackGetAcToken json received");
        JSONNode obj = JSON.Parse(json);
        string openId = obj["openid"];
        string accessToken = obj["access_token"];
        // Both values are stored before the request so later share and pay-success calls can send
        // m_openId.
        m_openId = openId;
        m_token = accessToken;

        SendGetUserInfoRequest(m_openId, m_token);
    }

    /// <summary>
    /// 支付回调
    /// </summary>
    public void PayCallBackFromJava(string value)
    {
        // bool.Parse accepts only the text true or false, ignoring case and surrounding
        // whitespace.
        bool result = bool.Parse(value);
        if(result)
        {
            // This is the order recorded by SendPayItemRequest through SetOrderData; it is null
            // when no order is pending.
            OrderVO currentOrder = UsersManager.Instance.currentOrderVo;
            if (_isBuyVip)
            {
                if(currentOrder != null)
                {
                    // For VIP, o_product gets the user's vipInfo() and o_otherorder gets the
                    // order's productId, which holds the purchased item's id; start time is sent
                    // both as o_begintime and o_time.
                    SendPayItemSuccessRequest(
                    currentOrder.out_trade_no,
                    UsersManager.Instance.userVo.vipInfo(),
                    currentOrder.total_fee.ToString(),
                    m_openId,
                    currentOrder.productId,
                    currentOrder.time_start.ToString(),
                    currentOrder.time_expire.ToString(),
                    currentOrder.time_start.ToString());
                }
                // The VIP flag is set locally at once; OnGetPayItemSuccessResp later runs
                // CheckVip, which replaces it with the server's view.
                UsersManager.Instance.userVo.isVip = true;
            }else
            {
                // Only these two item types are marked as bought locally; any other BaseObject
                // subtype is reported to the server but not marked.
                if(_currentBuyItemData is InterestingLiteracyData)
                {
                    GlobalConfig.Instance.SetInterestingLiteracyDataHasBuy(_currentBuyItemData);
                }
                else if(_currentBuyItemData is ItemAdsData)
                {
                    GlobalConfig.Instance.SetItemAdsDataHasBuy(_currentBuyItemData);
                }

                if(currentOrder != null)
                {
                    // For items, o_product is the order's productId and o_otherorder is the item's
                    // own id.
                    SendPayItemSuccessRequest(
                    currentOrder.out_trade_no,
                    currentOrder.productId,
                    currentOrder.total_fee.ToString(),
                    m_openId,
                    _currentBuyItemData.id.ToString(),
                    currentOrder.time_start.ToString(),
                    currentOrder.time_expire.ToString(),
                    currentOrder.time_start.ToString());
                }
            }
            if (_callBack != null)
            {
                // The callback runs only on success and is cleared so it fires once; after a
                // failure it stays until the next SendPayItemRequest replaces it.
                _callBack();
                _callBack = null;
            }
        }else
        {
            // On failure both purchase popups are closed before the error message is shown, so the
            // message is not hidden behind them.
            UIManager.Instance.ClosePopupUI(PopupUI.PopupVipPage);
            UIManager.Instance.ClosePopupUI(PopupUI.PopupBuyItem);
            UIManager.Instance.ShowPopupMessage(ConfigKeys.PAY_ERROR);
        }
        // Both outcomes clear the pending order and the VIP flag, so a stray later callback sees a
        // null order and takes the item branch.
        UsersManager.Instance.SetOrderData(true);
        _isBuyVip = false;
    }

    #region network

    /// <summary>
    /// 获得用户信息
    /// </summary>
    public void SendGetUserInfoRequest(string openId, string token = "")
    {
        string[] keys = new string[] { "openid", "token" };
        string[] values = new string[] { openId, token };
        // The same endpoint answers with either order data or profile data; OnGetUserInfoResp
        // decides which.
        ConnectionManager.Instance.SendParamsHttpRequest(Protocol.GET_USERINFO, keys, values, OnGetUserInfoResp);
    }

    private void OnGetUserInfoResp(JSONNode req, JSONNode resp)
    {
        if(resp == null) { return; }
        // Key presence decides the route: a reply with either order key goes only to the order
        // list, even if profile fields are also present.
        if (resp.ContainsKey("otherorder") || resp.ContainsKey("viporder"))
        {
            LoginCallBackGetUserOrderList(resp);          
        }else
        {
            LoginCallBackGetUserInfo(resp);
        }
    }

    /// <summary>
    /// 用户信息
    /// </summary>
    public void LoginCallBackGetUserInfo(JSONNode jsonGet)
    {      
        Debug.Log("get wechat info json : " + (string)jsonGet);

        string openId = jsonGet["openid"];
        string nickName = jsonGet["nickname"];
        string sex = jsonGet["sex"];
        string province = jsonGet["province"];
        string city = jsonGet["city"];
        string country = jsonGet["country"];
        string headImageUrl = jsonGet["headimgurl"];
        string privilege = jsonGet["privilege"];
        string unionId = jsonGet["unionid"];

        string userInfo = "userInfo: \n"
            + "openID:" + openId + "\n"
            + "nickname:" + nickName + "\n"
            + "sex:" + sex + "\n"
            + "province:" + province + "\n"
            + "city:" + city + "\n"
            + "country:" + country + "\n"
            + "headimgurl:" + headImageUrl + "\n"
            + "unionID:" + unionId;
        Debug.Log(userInfo);

        // When the nickname comes back null, the method stops after logging, so no profile is
        // stored, saved or VIP-checked.
        if (nickName == null) { return; }

        // SetUserInfo sets the loaded flag that CheckVip below depends on, so this call must come
        // first.
        UsersManager.Instance.SetUserInfo(openId, nickName, sex, province, city, country, headImageUrl, privilege, unionId);
        UsersManager.Instance.Save();

        // Refreshes the settings screen's display only; GetUI returns the instance created by
        // InitUI.
        GameObject settingUi = UIManager.Instance.GetUI(UIMenu.SettingUI);
        if (settingUi != null)
        {
            SettingUI setting = settingUi.GetComponent<SettingUI>();
            setting.UpdateUserInfo();
        }

        UsersManager.Instance.CheckVip();
    }

    /// <summary>
    /// 列表
    /// </summary>
    public void LoginCallBackGetUserOrderList(JSONNode jsonGet)
    {
        DebugUI.instance.LogMessage("get order list :: " + jsonGet.ToString());
        // The list is emptied first, so each reply replaces the previous orders instead of adding
        // to them.
        UsersManager.Instance.ClearAllOrders();
        JSONNode vipOrdersNode = jsonGet["viporder"];
        if (vipOrdersNode != null)
        {
            // A VIP order is built only when uservipproduct is present; VIP orders get type 0 and
            // other orders type 1.
            if (vipOrdersNode.ContainsKey("uservipproduct"))
            {
                OrderVO vipData = new OrderVO();
                vipData.appid = APP_ID;
                vipData.mch_id = PARTNER_ID;
                vipData.type = 0;
                vipData.body = vipOrdersNode["uservipproductname"];
                vipData.productId = vipOrdersNode["uservipproduct"];
                // float.Parse and long.Parse use the current culture and throw on missing or
                // non-numeric fields, leaving the orders added so far in place.
                vipData.total_fee = float.Parse(vipOrdersNode["uservipprice"]);
                vipData.time_start = long.Parse(vipOrdersNode["uservipbegintime"]);
                vipData.time_expire = long.Parse(vipOrdersNode["uservipendtime"]);
                vipData.time_create = long.Parse(vipOrdersNode["userordertime"]);
                UsersManager.Instance.AddOrders(vipData);
            }           
        }

        JSONNode orderList = jsonGet["otherorder"];
        if (orderList == null) { return; }
        for (int i = 0; i < orderList.Count; i++)
        {
            JSONNode node = orderList[i];
            // The product id is read as an int; it becomes the order's productId text and the key
            // for marking the item as bought.
            int product = node["user_otherproduct_id"];
            OrderVO data = new OrderVO();
            data.mch_id = PARTNER_ID;
            data.appid = APP_ID;
            data.type = 1;
            data.body = node["user_otherproduct_name"];
            data.productId = product.ToString();
            data.total_fee = float.Parse(node["user_otherproduct_price"]);
            data.time_start = long.Parse(node["user_otherproduct_begintime"]);
            data.time_expire = long.Parse(node["user_otherproduct_endtime"]);
            data.time_create = long.Parse(node["user_otherproduct_ordertime"]);
            UsersManager.Instance.AddOrders(data);

            // The order does not say which kind of item it is, so the id is passed to both
            // bought-markers.
            GlobalConfig.Instance.SetInterestingLiteracyDataHasBuy(product);
            GlobalConfig.Instance.SetItemAdsDataHasBuy(product);
        }
    }
    #endregion

    /// <summary>
    /// 购买项目
    /// </summary>
    public void SendPayItemRequest(BaseObject itemData, bool isBuyVip = false, Action callBack = null)
    {
        _isBuyVip = isBuyVip;
        _currentBuyItemData = itemData;
        _callBack = callBack;

        //统一下单事件参数
        string appid = APP_ID;
        string mch_id = PARTNER_ID;
        string device_info = "WEB";
        // Random.Range with ints excludes its upper bound, so the nonce is 10 to 29 characters
        // long.
        string nonce_str = SOLTEBEX_Decrypt.GetRandomString(UnityEngine.Random.Range(10, 30));
        // Parameters are joined in ascending key order with the key appended last, then MD5-hashed
        // and upper-cased, following the WeChat Pay MD5 signature scheme.
        string bodyStr = "appid=" + appid
            + "&body=" + "tianxiaoai"
            + "&device_info=" + device_info
            + "&mch_id=" + mch_id
            + "&nonce_str=" + nonce_str
            + "&key=" + APP_KEY;

        string sign = bodyStr.CalculateMD5Hash().ToUpper();

        DebugUI.instance.LogMessage("nonce_str :: " + nonce_str);
        DebugUI.instance.LogMessage("sign :: " + sign);

        string sign_type = "MD5";
        string body = "田小艾学汉字-购买";
        string detail = itemData.id.ToString();
        string attach = itemData.name;

        string out_trade_no = string.Empty;
        long time_start = ConnectionManager.Instance.currentServerTime;
        // Adds 7200 to the server time; this numeric pair is stored with the order, while the
        // request sends the formatted local-time pair built below.
        long time_expire = time_start + 7200;
        string time_begin = time_start.ToString();
        string fee_type = "CNY";
        // Converts the cost to hundredths of a yuan for the CNY fee, for example a cost of 12
        // becomes 1200.
        int total_fee = int.Parse((itemData.cost * 100).ToString());
        //得到商户客户端ip
        string spbill_create_ip = GlobalBehaviour.Instance.GetIPAddress();

        System.DateTime now = System.DateTime.Now;
        System.DateTime next = now.AddHours(2);
        // yyyyMMddHHmmss gives a 14-digit local time, and the expiry is the same time shifted by
        // two hours.
        string time_start2 = now.ToString("yyyyMMddHHmmss");
        string time_expire2 = next.ToString("yyyyMMddHHmmss");

        string goods_tag = string.Empty;
        string notify_url = "http://www.weixin.qq.com/wxpay/pay.php";
        string trade_type = "APP";
        string limit_pay = string.Empty;
        string receipt = string.Empty;

        //设置微信预支付订单
        UsersManager.Instance.SetOrderData(false, appid, mch_id, device_info, nonce_str, sign, sign_type, 
            detail, body, attach, out_trade_no, time_begin, fee_type, 
            total_fee.ToString(), spbill_create_ip, time_start, time_expire, goods_tag, notify_url, trade_type,
            limit_pay, receipt);

        string[] keys = new string[] { "appid", "mch_id", "device_info", "nonce_str", "sign", "sign_type", "body","detail", "attach", 
            "out_trade_no", "fee_type", "total_fee", "spbill_create_ip", "time_start", "time_expire", "goods_tag", 
            "notify_url", "trade_type", "limit_pay", "receipt" };

        string[] values = new string[] { appid, mch_id, device_info, nonce_str, sign, sign_type, body, attach, out_trade_no,
                                            time_begin, fee_type, total_fee.ToString(), spbill_create_ip, time_start2, time_expire2, goods_tag, notify_url,
                                            trade_type, limit_pay, receipt};
        ConnectionManager.Instance.SendParamsHttpRequest(Protocol.PRE_PAY, keys, values, OnGetPrePayCallBackResp);
    }

    /// <summary>
    /// 微信预支付回调结果
    /// </summary>
    public void OnGetPrePayCallBackResp(JSONNode req, JSONNode resp)
    {
        if (resp == null) { return; }
        string returnCode = resp["return_code"];
        string returnMsg = resp["return_msg"];       

        // Payment starts only when both fields match exactly; otherwise the failure is just logged
        // and the stored purchase state stays until the next request.
        if (returnCode == WECHAT_PAY_SUCCESS && returnMsg == WECHAT_PAY_MESSAGE)
        {
            string prepay_id = resp["prepay_id"];
            string nonce_str = resp["nonce_str"];
            string time_stamp = ConnectionManager.Instance.currentServerTime.ToString();
            string package = "Sign=WXPay";

            // A second signature covers the seven fields the app-side pay call needs, in ascending
            // key order; it uses the nonce from the reply and the fixed package value.
            string body = "appid=" + APP_ID
            + "&noncestr=" + nonce_str
            + "&package=" + package
            + "&partnerid=" + PARTNER_ID
            + "&prepayid=" + prepay_id
            + "&timestamp=" + time_stamp
            + "&key=" + APP_KEY;
            string fix_sign = body.CalculateMD5Hash().ToUpper();

            PayWeChat(PARTNER_ID, prepay_id, nonce_str, time_stamp, package, fix_sign);
        }
        else
        {
            DebugUI.instance.LogMessage("Wechat Pay Server error!");
        }

    }

    /// <summary>
    /// 购买成功
    /// </summary>
    public void SendPayItemSuccessRequest(string o_num, string o_product, string o_price, string o_userid, string o_otherorder, string o_begintime, string o_endtime, string o_time)
    {
        string[] keys = new string[] { "o_num", "o_product", "o_price", "o_userid", "o_otherorder", "o_begintime", "o_endtime", "o_time" };
        string[] values = new string[] { o_num, o_product, o_price, o_userid, o_otherorder, o_begintime, o_endtime, o_time };
        for (int i = 0; i < keys.Length; i++)
        {
            DebugUI.instance.LogMessage(keys[i] + " :: " + values[i]);
        }
        ConnectionManager.Instance.SendParamsHttpRequest(Protocol.PAY_SUCCESS, keys, values, OnGetPayItemSuccessResp);
    }

    private void OnGetPayItemSuccessResp(JSONNode req, JSONNode resp)
    {
        if (resp == null) { return; }
        DebugUI.instance.LogMessage("OnGetPayItemSuccessResp :: " + resp.ToString());
        // int.Parse throws when code is missing, and only code 0 triggers the server VIP re-check.
        int code = int.Parse(resp["code"]);
        if (code == 0)
        {
            UsersManager.Instance.CheckVip();
        }
    }
}
