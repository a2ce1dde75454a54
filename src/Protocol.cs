/*
 * Holds the message paths that ConnectionManager appends to a server base URL.
 */
using UnityEngine;

public class Protocol
{

    /// <summary>
    /// Matched with Contains on both the message type and the request URL, so it picks the storage
    /// server and sends the response through decryption.
    /// </summary>
    public static string CONFIG = "config.json";
	public static string SERVER_TIME = "index.php/index/Wxuser/cxServertime";   //获取服务器时间
	public static string GET_USERINFO = "index.php/index/wxuser/cxuser";  //获取用户信息
	public static string GET_VIPINFO = "index.php/index/Wxuser/cxuserlevel"; //获取VIP信息
	public static string CHECK_VIP = "index.php/index/Wxuser/cxuserIsvalid"; //检查是否VIP
	public static string PRE_PAY = "index.php/index/Apporder/Apporder_save"; //下单
	public static string PAY_SUCCESS = "index.php/index/Orderkc/Orderkc_save"; //支付成功
	public static string REDEEM_CODE = "index.php/index/jifen/jifen_duihuanma"; //兑换码验证
	public static string QUERY_POINT = "index.php/index/jifen/jifen_query"; //积分查询
	public static string SAVE_POINT = "index.php/index/jifen/jifen_save"; //积分修改
	public static string SUBMIT_ADDRESS = "index.php/index/jifen/jifen_duihuan"; //兑换申请
}
