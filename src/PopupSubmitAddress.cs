/*
 * Collects a recipient name, phone number and address to redeem points, sends them to the server
 * with the user's openid, and shows a success or error state from the reply. Each enable hides
 * both result panels, clears the error text, enables submit again and shows the current point
 * total. Submit stays disabled while a request is pending and after a success. A failed or
 * rejected request enables it again.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
 

/// <summary>
/// 提交快递信息.
/// </summary>
public class PopupSubmitAddress : MonoBehaviour
{
    [SerializeField]
    private Button btnClose;

    //确定关闭.
    [SerializeField]
    private Button btnSubmitClose;

    //提交失败—>关闭.
    [SerializeField]
    private Button btnErrorClose;


    //收件人.
    [SerializeField]
    private InputField txtName;
    //手机号.
    [SerializeField]
    private InputField txtPhone;
    //积分.
    [SerializeField]
    private Text txtPoint;
    //收件地址.
    [SerializeField]
    private InputField txtAddress;

    //UI显示.
    [SerializeField]
    private Text txtError;

    //提交按钮.
    [SerializeField]
    private Button btnSubmit;

    //说明.
    [SerializeField]
    private Button btnRule;
    //提交成功.
    [SerializeField]
    private GameObject submitSuccessGO;
 
    //提交失败.
    [SerializeField]
    private GameObject submitErrorGO;


    void Awake()
    {
        btnClose.onClick.AddListener(OnBtnCloseClick);
        // The confirm button on the success panel shares the main close handler, which also
        // resumes video.
        btnSubmitClose.onClick.AddListener(OnBtnCloseClick);
        btnErrorClose.onClick.AddListener(OnBtnErrorCloseClick);
        btnSubmit.onClick.AddListener(OnBtnSubmitClick);
        btnRule.onClick.AddListener(OnBtnRuleClick);
    }

    void Start()
    {

    }

    void OnEnable()
    {
        submitSuccessGO.SetActive(false);
        submitErrorGO.SetActive(false);
        btnSubmit.interactable = true;

        txtError.text = string.Empty;

        txtPoint.text = UsersManager.Instance.point.ToString();
    }

    void Update()
    {

    }

    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupSubmitAddress);
        EventManager.SendEvent(EventSignal.ContinuePlayVideo);
    }

    private void OnBtnErrorCloseClick()
    {
        submitErrorGO.SetActive(false);
    }

    private void OnBtnRuleClick()
    {
        Application.OpenURL( "http://www.kidsapp.example/Userag.html");
    }

    private void OnBtnSubmitClick()
    {
        

        if (txtName.text == string.Empty || txtPhone.text == string.Empty || txtAddress.text == string.Empty)
        {
            txtError.text = ConfigKeys.RECIPIENT_CANT_EMPTY;
            return;
        }

        // Only the length is checked: any 11-character text passes, whether or not it is all
        // digits.
        if (txtPhone.text.Length != 11)
        {
            txtError.text = ConfigKeys.PHONENUMBER_ERROR;
            return;
        }

        string openid = UsersManager.Instance.userVo.openid;

        string[] paramKeys = new string[] { "openid","product","jifen","sjr","tel","add"};
        // Product and points are fixed strings, and each value must stay at the same position as
        // its key above.
        string[] paramValues = new string[] { openid,"1", "100", txtName.text, txtPhone.text, txtAddress.text };
        ConnectionManager.Instance.SendParamsHttpRequest(Protocol.SUBMIT_ADDRESS, paramKeys, paramValues, OnGetSubmitResponse);
        
        btnSubmit.interactable = false;
    }

    private void OnGetSubmitResponse(JSONNode req, JSONNode resp)
    {
        // A null reply shows the error panel with no message and allows another try.
        if (resp == null)
        {
            txtError.text = string.Empty;
            submitErrorGO.SetActive(true);
            btnSubmit.interactable = true;
            return;
        }

        int code = resp["code"];
        string meg = resp["meg"];

        // Code 0 shows the success panel and leaves submit disabled; any other code shows the
        // server's meg text and enables submit again.
        if (code == 0)
        {
            submitSuccessGO.SetActive(true);

            submitErrorGO.SetActive(false);
            
        }
        else
        {
            txtError.text = meg;

            submitSuccessGO.SetActive(false);
            submitErrorGO.SetActive(false);

            btnSubmit.interactable = true;
        }

    }




}
