/*
 * Shows one of three agreement texts loaded from Resources under Text/ and closes through its OK
 * button.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupUserRuleUI : MonoBehaviour
{
    [SerializeField]
    private Button btnOK;
    [SerializeField]
    private RectTransform content; 

    [SerializeField]
    private Text txtRule;

    //使用协议
    private string USE_PATH = "use";
    //vip方案
    private string VIP_PATH = "vip";
    //隐私协议
    private string PRIVACY_PATH = "privacy";
    

    void Awake()
    {
        btnOK.onClick.AddListener(OnBtnOKClick);
    }

    void Start()
    {

    }

    void OnEnable()
    {

    }

    /// <summary>
    /// 初始化，显示不同类型文本
    /// </summary>
    /// <param name="type">0.使用协议　１.vip方案　２.隐私协议.</param>
    public void Init(int type = 0)
    {

        txtRule.text = string.Empty;
        string filePath = string.Empty;
        // Types 0, 1 and 2 select the use, VIP and privacy files. OnEnable loads nothing, so Init
        // must be called after the popup is shown, as PopupVipPage does.
        switch (type)
        {

            case 0:
                filePath = USE_PATH;
                break;
            case 1:
                filePath = VIP_PATH;
                break;
            case 2:
                filePath = PRIVACY_PATH;
                break;

        }
        // The asset path is Text/ plus the chosen name; for example, type 2 loads Text/privacy.
        TextAsset ruleScript = Resources.Load<TextAsset>("Text/" + filePath);
        txtRule.text = ruleScript.text;
        
    }

    void Update()
    {

    }

    private void OnBtnOKClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupUserRuleUI);
    }
}
