using System.Net.NetworkInformation;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// 全局行为: 协程宿主, 使用时间限制, 本机IP
/// </summary>
public class GlobalBehaviour : MonoBehaviour
{
    private static GlobalBehaviour s_pInstance = null;
    public static GlobalBehaviour Instance
    {
        get
        {
            return s_pInstance;
        }
    }

    // When the app ends (realtimeSinceStartup); 0: no limit.
    private float _quitAt;

    void Awake()
    {
        s_pInstance = this;
    }

    void Update()
    {
        if (_quitAt > 0 && Time.realtimeSinceStartup >= _quitAt)
        {
            _quitAt = 0;
            Application.Quit();
        }
    }

    /// <summary>
    /// 0 means no limit; otherwise the app ends once that many seconds have passed.
    /// </summary>
    public void SetCoolDownTime(int seconds)
    {
        _quitAt = seconds > 0 ? Time.realtimeSinceStartup + seconds : 0;
    }

    public string GetIPAddress()
    {
        foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (ni.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                continue;
            foreach (UnicastIPAddressInformation ip in ni.GetIPProperties().UnicastAddresses)
            {
                if (ip.Address.AddressFamily == AddressFamily.InterNetwork)
                    return ip.Address.ToString();
            }
        }
        return "127.0.0.1";
    }
}
