/// <summary>
/// 订单类型: 会员充值或购买单个内容
/// </summary>
public enum OrderType
{
    VIPRECHARGE = 0,
    OTHERPRODUCT = 1
}

/// <summary>
/// 微信用户资料和会员状态
/// </summary>
public class UserVO
{
    public string openid;
    public string nickname;
    public string sex;
    public string province;
    public string city;
    public string country;
    public string headimgurl;
    public string privilege;
    public string unionid;

    public bool isVip;
    public long startTimeStamp;
    public long expireTimeStamp;
    public int vipTimeMonth;

    public void clear()
    {
        // Sets every field back to its default, as on a fresh UserVO.
        openid = nickname = sex = province = city = country = headimgurl = privilege = unionid = null;
        isVip = false;
        startTimeStamp = expireTimeStamp = 0;
        vipTimeMonth = 0;
    }

    /// <summary>
    /// 会员订单的产品标记 (PAY_SUCCESS 的 o_product)
    /// </summary>
    public string vipInfo()
    {
        // Always "vip". The backend treats an order whose o_product equals this as a membership.
        return "vip";
    }
}

public class HistoryVO
{
    public string historyName;
    public string historyDesc;
    public string historyIcon;
}

/// <summary>
/// 微信支付订单; 价格单位为分, 时间为unix秒
/// </summary>
public class OrderVO
{
    public int type;
    public string appid;
    public string mch_id;
    public string device_info;
    public string nonce_str;
    public string sign;
    public string sign_type;
    public string productId;
    public string body;
    public string detail;
    public string attach;
    public string out_trade_no;
    public string fee_type;
    /// <summary>
    /// In fen: GetRealPrice divides by 100, so 1990 becomes 19.9.
    /// </summary>
    public float total_fee;
    public string spbill_create_ip;
    public long time_start;
    public long time_expire;
    public long time_create;
    public string goods_tag;
    public string notify_url;
    public string trade_type;
    public string limit_pay;
    public string receipt;

    public string GetVIPInfo()
    {
        // time_expire is read as Unix seconds and shown as a local date; GetTimeCreateString does
        // the same with minutes.
        return "会员类型 : " + body + ",  到期时间 : " + Utils.UnixTimeStampToDateTime(time_expire).ToString("yyyy-MM-dd");
    }

    public string GetProductName()
    {
        return body;
    }

    public float GetRealPrice()
    {
        return total_fee / 100f;
    }

    public string GetTimeCreateString()
    {
        return Utils.UnixTimeStampToDateTime(time_create).ToString("yyyy-MM-dd HH:mm");
    }
}

/// <summary>
/// 会员套餐, vipTime 为月数
/// </summary>
public class VipInfo
{
    public int id;
    public string title;
    public float price;
    public int vipTime;

    public string vipDescPrice
    {
        get
        {
            // price is formatted with the current culture: title Month and price 19.9 give `Month
            // 19.9元`, and a culture with a decimal comma shows 19,9.
            return title + "  " + price + "元";
        }
    }

    public string vipPrice
    {
        get
        {
            return "合计: " + price + "元";
        }
    }
}
