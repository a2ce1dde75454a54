/*
 * Popup that steers the user to the VIP page. It plays an unlock sound on each enable, and the VIP
 * button opens the settings screen with the VIP page over it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGuideToVIP : MonoBehaviour
{
    [SerializeField]
    private Button btnGoToVip;
    [SerializeField]
    private Button btnClose;

    private void Awake()
    {
        btnGoToVip.onClick.AddListener(OnBtnGotoVipClick);
        btnClose.onClick.AddListener(OnBtnCloseClick);
    }

    private void OnEnable()
    {
        AudioManager.Instance.PlayAudio(Audio.Unlock);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnBtnGotoVipClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupGuideToVIP);
        UIManager.Instance.ShowUI(UIMenu.SettingUI);
        UIManager.Instance.ShowPopupUI(PopupUI.PopupVipPage);
    }

    /// <summary>
    /// Only the close path sends ContinuePlayVideo; the VIP path does not send it.
    /// </summary>
    private void OnBtnCloseClick()
    {
        EventManager.SendEvent(EventSignal.ContinuePlayVideo);
        UIManager.Instance.ClosePopupUI(PopupUI.PopupGuideToVIP);
    }
}
