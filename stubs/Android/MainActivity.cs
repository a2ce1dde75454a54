// Stand-in for the app's Android activity with the WeChat SDK (sign-in, share, pay); AndroidJavaClass finds it by name.
using System;
using System.Security.Cryptography;
using System.Text.Json;
using UnityEngine;

namespace com.pridarel.pictureliteracy
{
    public class MainActivity
    {
        // Pay answers unpaid unless a test's own code sets this.
        public static bool answerPaid;
        static readonly MainActivity instance = new MainActivity();
        string appId, openid;

        public static MainActivity getInstance() => instance;

        public void InitWechat(string appId, string token) => this.appId = appId;

        // Signs in as WECHAT_OPENID; unset, the user cancels and nothing comes back.
        public void LoginWechat()
        {
            string id = Environment.GetEnvironmentVariable("WECHAT_OPENID");
            if (string.IsNullOrEmpty(id)) return;
            string json = JsonSerializer.Serialize(new { openid = id, access_token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(16)) });
            Player.Post(() =>
            {
                openid = id;
                Answer("LoginCallBackGetAcTokenFromJava", json);
            });
        }

        public void ShareWechat(int scene, string openid) =>
            Console.WriteLine($"WeChat {appId}: shared to {(scene == 0 ? "a friend" : "moments")} by {openid ?? "a guest"}");

        public void ShareMiniProgram() => Console.WriteLine($"WeChat {appId}: shared the mini program by {openid ?? "a guest"}");

        public void PayWechat(string partnerId, string prepayId, string nonceStr, string timeStamp, string package, string sign) =>
            Player.Post(() => Answer("PayCallBackFromJava", answerPaid ? "true" : "false"));

        static void Answer(string method, string value) => GameObject.Find("AppMain").SendMessage(method, value);
    }
}
