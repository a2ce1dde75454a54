/*
 * Reward-card popup that plays a sound when shown and offers learn, share and rule buttons. Learn
 * and share close the popup first, then open the picture literacy screen or the share popup. The
 * rule button opens the rules popup on top without closing this one. The open button is made
 * non-interactive and gets no listener.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupGoToLearn : MonoBehaviour
{
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnLearn;
    [SerializeField]
    private Button btnShare;
    [SerializeField]
    private Button btnOpen;
    [SerializeField]
    private Button btnRule;

    private void Awake()
    {
        btnClose.onClick.AddListener(OnBtnCloseClick);
        btnLearn.onClick.AddListener(OnBtnLearnClick);
        btnShare.onClick.AddListener(OnBtnShareClick);
        btnRule.onClick.AddListener(OnBtnRuleClick);
        btnOpen.interactable = false;
    }

    // Start is called before the first frame update
    void Start()
    {   
    }

    private void OnEnable()
    {
        // Plays on every enable, not only the first.
        AudioManager.Instance.PlayAudio(Audio.Songka);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupGoToLearn);
    }

    private void OnBtnLearnClick()
    {
        OnBtnCloseClick();
        UIManager.Instance.ShowUI(UIMenu.PictureLiteracyUI);
        AudioManager.Instance.PlayAudio(Audio.Flashcards);
    }

    private void OnBtnShareClick()
    {
        OnBtnCloseClick();
        UIManager.Instance.ShowPopupUI(PopupUI.PopupSharePage);
    }

    private void OnBtnRuleClick()
    {
        UIManager.Instance.ShowPopupUI(PopupUI.PopupExchangeRuleUI);
    }
}
