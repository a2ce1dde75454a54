/*
 * Redeem-code form. Submitting sends the current user's openid and the typed code to the
 * REDEEM_CODE endpoint. The response callback re-enables the button, hides the page and shows the
 * server's message; on success it also refreshes the user info and the VIP status.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class RedeemPage : MonoBehaviour
{
    [SerializeField]
    private Button btnSubmit;
    [SerializeField]
    private InputField txtRedeemCode;

    // Use this for initialization
    void Awake ()
    {
        btnSubmit.onClick.AddListener(OnBtnSubmitClick);
    }
	
    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
    }

    private void OnBtnSubmitClick()
    {
        // Keys and values are paired by position, so both arrays must keep the same order and
        // length.
        string[] dataKeyStrArr = {
            "openid",
            "code"
        };

        string[] dataValueStrArr = {
            UsersManager.Instance.userVo.openid,
            txtRedeemCode.text
        };

        ConnectionManager.Instance.SendParamsHttpRequest(Protocol.REDEEM_CODE, dataKeyStrArr, dataValueStrArr, OnGetRedeemCodeResp);
        // Stays disabled until the response callback runs, which stops repeated taps from sending
        // duplicate requests.
        btnSubmit.interactable = false;
    }

    private void OnGetRedeemCodeResp(JSONNode req, JSONNode resp)
    {
        btnSubmit.interactable = true;
        this.gameObject.SetActive(false);

        // A null response hides the page and shows no message.
        if (resp == null)
        {
            return;
        }

        // A code of 0 means success. The server's meg text is shown for every code.
        int status = resp["code"];
        string meg = resp["meg"];
        if (status == 0)
        {
            SDKManager.Instance.SendGetUserInfoRequest(UsersManager.Instance.userVo.openid, string.Empty);
            UsersManager.Instance.CheckVip();
        }
        UIManager.Instance.ShowPopupMessage(meg);
    }
}
