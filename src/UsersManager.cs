/*
 * Holds the logged-in user's profile, points, pending order, order list, history and VIP tiers,
 * saving the profile and offline points in PlayerPrefs. Before login, AddPoint adds points
 * locally, once per cpId; after login, LoadPoint uploads that list in one SAVE_POINT request and
 * adopts the server's total. VIP status comes from CHECK_VIP and is dropped locally by OnUpdate
 * once server time passes the expiry. Server-facing methods check _isUserInfoLoaded before using
 * _userVo, which SetUserInfo creates and Logout clears.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class UsersManager
{
    private static UsersManager s_pInstance = null;
    public static UsersManager Instance
    {
        get
        {
            if (s_pInstance == null)
            {
                s_pInstance = new UsersManager();
            }
            return s_pInstance;
        }
    }

    /// <summary>
    /// Null until SetUserInfo runs, and set back to null by Logout.
    /// </summary>
    private UserVO _userVo;
    public UserVO userVo
    {
        get
        {
            return _userVo;
        }
    }

    /// <summary>
    /// Gates every server call for points and VIP, and decides whether AddPoint works offline or
    /// online.
    /// </summary>
    private bool _isUserInfoLoaded = false;
    public bool IsUserInfoLoaded
    {
        get
        {
            return _isUserInfoLoaded;
        }
    }

    private List<HistoryVO> _historyList = new List<HistoryVO>();

    private OrderVO _currentOrderVO;
    public OrderVO currentOrderVo
    {
        get
        {
            return _currentOrderVO;
        }
    }

    private int _point = 0;
    private List<OrderVO> _orderList = new List<OrderVO>();
    private List<VipInfo> _vipInfoList = new List<VipInfo>();
    /// <summary>
    /// Maps a cpId to the points it gave while offline, stored as text; the dictionary allows only
    /// one entry per cpId.
    /// </summary>
    private Dictionary<string, string> _pointAddedList = new Dictionary<string, string>();

    public void SetUserInfo(string openid, string nickname, string sex, string province, string city, string country, string headimgurl, string privilege, string unionid)
    {
        if(_userVo == null)
        {
            _userVo = new UserVO();
        }
        _userVo.openid = openid;
        _userVo.nickname = nickname;
        _userVo.sex = sex;
        _userVo.province = province;
        _userVo.city = city;
        _userVo.country = country;
        _userVo.headimgurl = headimgurl;
        _userVo.privilege = privilege;
        _userVo.unionid = unionid;
        _isUserInfoLoaded = true;

        // The loaded flag is already set here, so LoadPoint takes its server path.
        LoadPoint();
    }

    #region 积分
    public void LoadPoint()
    {
        // GetInt returns 0 when nothing is stored.
        _point = PlayerPrefs.GetInt("pridarel_point");
        string getPointListStr = PlayerPrefs.GetString("pridarel_pointList");
        if (!string.IsNullOrEmpty(getPointListStr))
        {
            // An empty stored string leaves the in-memory dictionary unchanged.
            _pointAddedList = SOLTEBEX_Decrypt.ParseToDictionary(getPointListStr);
        }

        if (_isUserInfoLoaded)
        {
            string cpids = string.Empty;
            string points = string.Empty;

            if(_pointAddedList != null && _pointAddedList.Count > 0)
            {
                DebugUI.instance.LogMessage("point get list :: " + getPointListStr);
                foreach (var point in _pointAddedList)
                {
                    // Key and value come from the same entry, so the nth cpid matches the nth
                    // point, for example {a:5, b:3} gives cpid a,b and jifen 5,3.
                    cpids += point.Key + ",";
                    points += point.Value + ",";
                }
                cpids = cpids.Substring(0, cpids.Length - 1);
                points = points.Substring(0, points.Length - 1);

                string[] keys = new string[] { "openid", "cpid", "jifen" };
                string[] values = new string[] { _userVo.openid, cpids, points };
                ConnectionManager.Instance.SendParamsHttpRequest(Protocol.SAVE_POINT, keys, values,
                    (JSONNode req, JSONNode resp) =>
                    {
                        if (resp == null) { return; }
                        // The server total replaces the local one, and the uploaded list is
                        // removed from memory and storage so it is not sent again.
                        _point = resp["jifen"];
                        _pointAddedList.Clear();
                        PlayerPrefs.DeleteKey("pridarel_pointList");
                    });
            }else
            {
                // With nothing pending, only the server total is fetched.
                QueryPoint();
            }          
        }
    }

    public void QueryPoint()
    {
        if (_isUserInfoLoaded)
        {

            string[] keys = new string[] { "openid" };
            string[] values = new string[] { _userVo.openid };
            ConnectionManager.Instance.SendParamsHttpRequest(Protocol.QUERY_POINT, keys, values,
                (JSONNode req, JSONNode resp) =>
                {
                    if (resp == null) { return; }
                    if (resp.ContainsKey("jifen"))
                    {
                        _point = resp["jifen"];
                    }
                });
        }
    }

    public void AddPoint(int point, string cpId)
    {
        if (!_isUserInfoLoaded)
        {
            // Offline, each cpId counts once, for example adding 5 for c1 moves 0 to 5 and a
            // second c1 call returns here.
            if (HasAddedPoint(cpId, point)) { return; }           
            _point += point;
            _pointAddedList.Add(cpId, point.ToString());
            PlayerPrefs.SetInt("pridarel_point", _point);
            PlayerPrefs.SetString("pridarel_pointList", SOLTEBEX_Decrypt.ParseToString(_pointAddedList));
            UIManager.Instance.ShowPopupUI(PopupUI.PopupJiFenUI).GetComponent<PopupJiFenUI>().Init(point);
        }else
        {
            string[] keys = new string[] {"openid", "cpid", "jifen"};
            string[] values = new string[] { _userVo.openid, cpId, point.ToString() };

            DebugUI.instance.LogMessage("AddPoint : " + _userVo.openid + "  cpid: " + cpId + "  point: " + point);

            ConnectionManager.Instance.SendParamsHttpRequest(Protocol.SAVE_POINT, keys, values, 
                (JSONNode req, JSONNode resp) =>
                {
                    if (resp == null) { return; }
                    DebugUI.instance.LogMessage("addPoint ServerResp : " + resp.ToString());
                    int serverPoint = resp["jifen"];
                    int addState = resp["isadd"];
                    _point = serverPoint;
                    // Online, the server's total always replaces the local one, but the popup
                    // appears only when isadd is 1.
                    if(addState == 1)
                    {
                        UIManager.Instance.ShowPopupUI(PopupUI.PopupJiFenUI).GetComponent<PopupJiFenUI>().Init(point);
                    }
                });
        }
    }

    private bool HasAddedPoint(string id, int point)
    {
        // A duplicate is reported only offline; online the server decides through isadd.
        if(_pointAddedList != null && !_isUserInfoLoaded)
        {
            return _pointAddedList.ContainsKey(id);
        }
        return false;
    }

    public int point
    {
        get
        {
            return _point;
        }
    }
    #endregion

    #region 订单
    public void SetOrderData(bool needClear, string appid = "", string mch_id = "", string device_info = "", string nonce_str = "", string sign = "", string sign_type = "", 
        string productId = "", string body = "", string detail = "", string attach = "", string out_trade_no = "", string fee_type = "", string total_fee = "",
        string spbill_create_ip = "", long time_start = 0, long time_expire = 0, string goods_tag = "", string notify_url = "", string trade_type = "",
        string limit_pay = "", string receipt = "")
    {
        // When needClear is true the other arguments are ignored; otherwise total_fee must be
        // numeric text, since float.Parse throws on the empty default.
        if (needClear)
        {
            _currentOrderVO = null;
        }else
        {
            _currentOrderVO = new OrderVO();
            _currentOrderVO.appid = appid;
            _currentOrderVO.mch_id = mch_id;
            _currentOrderVO.device_info = device_info;
            _currentOrderVO.nonce_str = nonce_str;
            _currentOrderVO.sign = sign;
            _currentOrderVO.sign_type = sign_type;
            _currentOrderVO.productId = productId;
            _currentOrderVO.body = body;
            _currentOrderVO.detail = detail;
            _currentOrderVO.attach = attach;
            _currentOrderVO.out_trade_no = out_trade_no;
            _currentOrderVO.fee_type = fee_type;
            _currentOrderVO.total_fee = float.Parse(total_fee);
            _currentOrderVO.spbill_create_ip = spbill_create_ip;
            _currentOrderVO.time_start = time_start;
            _currentOrderVO.time_expire = time_expire;
            _currentOrderVO.goods_tag = goods_tag;
            _currentOrderVO.notify_url = notify_url;
            _currentOrderVO.trade_type = trade_type;
            _currentOrderVO.limit_pay = limit_pay;
            _currentOrderVO.receipt = receipt;
        }
    }

    public void AddOrders(OrderVO data)
    {
        orderList.Add(data);
    }

    public void ClearAllOrders()
    {
        orderList.Clear();
    }

    public void AddHistory(string historyName, string historyIcon)
    {
        HistoryVO data = new HistoryVO();
        data.historyName = historyName;
        data.historyIcon = historyIcon;
        data.historyDesc = System.DateTime.Now.ToShortTimeString();
        _historyList.Add(data);
    }

    public void OnUpdate()
    {
        if(_isUserInfoLoaded && _userVo != null)
        {
            if (_userVo.isVip)
            {
                long currentTimeStamp = ConnectionManager.Instance.currentServerTime;
                long expireTimeStamp = _userVo.expireTimeStamp;
                // An expiry of 0 means no expiry check; both times come from the same server clock
                // used by CHECK_VIP.
                if(expireTimeStamp > 0 && currentTimeStamp > expireTimeStamp)
                {
                    _userVo.isVip = false;
                }
            }
        }
    }
    #endregion

    #region VIP

    public void GetVipConfig()
    {
        // Defaults are loaded first, so the list stays usable when the request fails or returns
        // nothing.
        InitDefaultVipInfoList();
        ConnectionManager.Instance.SendHttpRequest(Protocol.GET_VIPINFO, 
            (JSONNode req, JSONNode resp) => {
                if(resp != null && resp.Count > 0)
                {
                    _vipInfoList.Clear();
                    // The reply is read from last to first, so the list ends up in reverse server
                    // order, and those entries get no vipTime here.
                    for (int i = resp.Count - 1; i >= 0; i--)
                    {
                        JSONNode node = resp[i];
                        int id = node["t_id"];
                        string title = node["t_title"];
                        float price = resp[i]["t_price"].AsFloat;
                        AddVipInfo(id, title, price);
                    }                    
                }
            });
    }

    public void CheckVip()
    {
        if (_isUserInfoLoaded)
        {
            string[] keys = new string[] { "openid" };
            string[] values = new string[] { _userVo.openid };
            ConnectionManager.Instance.SendParamsHttpRequest(Protocol.CHECK_VIP, keys, values,
                (JSONNode req, JSONNode resp) =>
                {
                    if (resp == null) { return; }
                    int code = resp["code"];
                    // Code 0 gives VIP with the server's begin and end dates; any other code
                    // clears VIP and sets both times and the month count to 0.
                    if (code == 0)
                    {
                        long startTime = long.Parse(resp["begindate"]);
                        long endTime = long.Parse(resp["enddate"]);
                        UpdateUserVipInfo(true, startTime, endTime);
                    }else
                    {
                        UpdateUserVipInfo(false);
                    }
                });
        }
    }

    private void UpdateUserVipInfo(bool isVip, long startTime = 0, long expireTime = 0)
    {
        _userVo.isVip = isVip;
        _userVo.startTimeStamp = startTime;
        _userVo.expireTimeStamp = expireTime;
        _userVo.vipTimeMonth = Mathf.CeilToInt((expireTime - startTime) / ConfigKeys.ONE_MONTH_SECONDS);
    }

    public bool IsVip
    {
        get
        {
            // Returns false before _userVo is read when no user is loaded.
            if (!_isUserInfoLoaded)
                return false;
            return _userVo.isVip;
        }
    }

    public void InitDefaultVipInfoList()
    {
        // The four arrays are aligned by index, giving five default tiers with ids 1 to 5.
        int[] ids = new int[] {1,2,3,4,5 };
        string[] titles = new string[] { "normal", "bronze", "silver", "golden", "diamond" };
        float[] prices = new float[] { 12, 30, 50, 98, 388 };
        int[] vipTimes = new int[] {1, 3, 6, 12, 999 };
        _vipInfoList.Clear();
        for(int i = 0; i < ids.Length; i++)
        {
            VipInfo info = new VipInfo();
            info.id = ids[i];
            info.title = titles[i];
            info.price = prices[i];
            info.vipTime = vipTimes[i];
            _vipInfoList.Add(info);
        }
    }

    public void AddVipInfo(int id, string title, float price)
    {
        VipInfo vip = new VipInfo();
        vip.id = id;
        vip.title = title;
        vip.price = price;
        _vipInfoList.Add(vip);
    }

    #endregion

    public void ClearAllHistory()
    {
        _historyList.Clear();
    }

    public List<HistoryVO> historyList
    {
        get
        {
            return _historyList;
        }
    }

    public List<OrderVO> orderList
    {
        get
        {
            return _orderList;
        }
    }

    public List<VipInfo> vipInfoList
    {
        get
        {
            return _vipInfoList;
        }
    }

    public void Save()
    {
        // Nothing is written without an openid, and Load treats an empty openid as no saved login.
        if(_userVo != null && _userVo.openid != null)
        {   
            PlayerPrefs.SetString("pridarel_openid", _userVo.openid);
            PlayerPrefs.SetString("pridarel_nickname", _userVo.nickname);
            PlayerPrefs.SetString("pridarel_sex", _userVo.sex);
            PlayerPrefs.SetString("pridarel_province", _userVo.province);
            PlayerPrefs.SetString("pridarel_city", _userVo.city);
            PlayerPrefs.SetString("pridarel_country", _userVo.country);
            PlayerPrefs.SetString("pridarel_headimgurl", _userVo.headimgurl);
            PlayerPrefs.SetString("pridarel_privilege", _userVo.privilege);
            PlayerPrefs.SetString("pridarel_unionid", _userVo.unionid);
        }
    }

    public void Logout()
    {
        PlayerPrefs.DeleteKey("pridarel_openid");
        PlayerPrefs.DeleteKey("pridarel_nickname");
        PlayerPrefs.DeleteKey("pridarel_sex");
        PlayerPrefs.DeleteKey("pridarel_province");
        PlayerPrefs.DeleteKey("pridarel_city");
        PlayerPrefs.DeleteKey("pridarel_country");
        PlayerPrefs.DeleteKey("pridarel_headimgurl");
        PlayerPrefs.DeleteKey("pridarel_privilege");
        PlayerPrefs.DeleteKey("pridarel_unionid");

        // Requires a loaded user; orders, history, VIP tiers and any pending offline points are
        // kept.
        _userVo.clear();
        _userVo = null;
        _point = 0;
        _isUserInfoLoaded = false;
    }

    public void Load()
    {
        string openid = PlayerPrefs.GetString("pridarel_openid");
        if (!string.IsNullOrEmpty(openid))
        {
            string nickname = PlayerPrefs.GetString("pridarel_nickname");
            string sex = PlayerPrefs.GetString("pridarel_sex");
            string province = PlayerPrefs.GetString("pridarel_province");
            string city = PlayerPrefs.GetString("pridarel_city");
            string country = PlayerPrefs.GetString("pridarel_country");
            string headimgurl = PlayerPrefs.GetString("pridarel_headimgurl");
            string privilege = PlayerPrefs.GetString("pridarel_privilege");
            string unionid = PlayerPrefs.GetString("pridarel_unionid");
            // SetUserInfo already calls LoadPoint, so with a saved login LoadPoint runs twice,
            // once there and once below.
            SetUserInfo(openid, nickname, sex, province, city, country, headimgurl, privilege, unionid);
        }
        LoadPoint();
    }

    public bool CheckHasBuyItem(BaseObject obj, System.Action callBack)
    {
        // A cost of -1 means VIP-only: non-VIP users get the video paused and the VIP guide popup,
        // and the result is the VIP status.
        if(obj.cost == -1)
        {
            if(userVo == null || !userVo.isVip)
            {
                EventManager.SendEvent(EventSignal.PausePlayVideo, null, false);
                UIManager.Instance.ShowPopupUI(PopupUI.PopupGuideToVIP);
            }
            return userVo == null ? false : userVo.isVip;
        }else if(obj.cost == 0)
        {
            return true;
        }else
        {
            // The return shows the state now; buying in the popup finishes later and then runs
            // callBack.
            if (!obj.hasBuy)
            {
                GameObject popup = UIManager.Instance.ShowPopupUI(PopupUI.PopupBuyItem);
                PopupBuyItem buy = popup.GetComponent<PopupBuyItem>();
                buy.SetPayData(ref obj, callBack);
            }
            return obj.hasBuy;
        }       
    }
}
