/// <summary>
/// 提示文字及相关常量
/// </summary>
public class ConfigKeys {
	public static string PAY_ERROR = "支付失败，请稍后再试";
	public static string RECIPIENT_CANT_EMPTY = "收件人信息不能为空!";
	public static string PHONENUMBER_ERROR = "手机号码格式不正确!";
	public static string QRCODE_ERROR = "二维码错误，请扫描正确的二维码!";
	public static string EXCHANGE_MONTH_LIMITED = "每月只能申请一次积分兑换";
	/// <summary>
	/// 2592000 seconds is 30 days of 86,400 seconds, so a month here is a fixed 30-day span, not a
	/// calendar month.
	/// </summary>
	public static float ONE_MONTH_SECONDS = 2592000f;
	public static int EXCHANGE_POINT = 100;
}
