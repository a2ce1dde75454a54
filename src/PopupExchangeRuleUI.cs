using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Note popup that shows the reward rules; the OK button only closes it.
/// </summary>
public class PopupExchangeRuleUI : MonoBehaviour
{
    [SerializeField]
    private Button btnOK;
    [SerializeField]
    private Text txtRule;

    private void Awake()
    {
        btnOK.onClick.AddListener(OnBtnOKClick);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Empty, so the rule text comes from whatever the prefab or a caller set.
    /// </summary>
    private void OnEnable()
    {
      
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnBtnOKClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupExchangeRuleUI);
    }
}
