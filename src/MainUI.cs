/*
 * Main menu that opens other screens and popups from its buttons, plays a matching audio cue for
 * some of them, keeps the learn button pulsing, and shows the ads popup whenever GlobalConfig
 * holds both an ads image URL and a link URL. The pulse is a chain of DOTween scale tweens that
 * restart themselves, and _loopEnd records which way the next tween goes.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class MainUI : MonoBehaviour {
    [SerializeField]
    private Button btnQWSZ;

    [SerializeField]
    private Button btnKTSZ;

    [SerializeField]
    private Button btnZTLX;

    [SerializeField]
    private Button btnGuShi;

    [SerializeField]
    private Button btnSheZhi;

    [SerializeField]
    private Button btnLearn;

    [SerializeField]
    private Button btnQRCode;

    /// <summary>
    /// Persists across disables, so a loop restarted by OnEnable may begin with either the grow or
    /// the shrink step.
    /// </summary>
    private bool _loopEnd;

    // Use this for initialization
    void Awake () {
		btnQWSZ.onClick.AddListener(onQuWeiShiZiClick);
        btnKTSZ.onClick.AddListener(onKanTuShiZiClick);
        btnZTLX.onClick.AddListener(onZiTieLianXiClick);
        btnGuShi.onClick.AddListener(onGuShiClick);
        // The story button is hidden.
        btnGuShi.gameObject.SetActive(false);
        btnSheZhi.onClick.AddListener(onSheZhiClick);
        btnLearn.onClick.AddListener(onBtnLearnClick);
        btnQRCode.onClick.AddListener(OnBtnQRCodeClick);
    }
	void Start() {
	}

    /// <summary>
    /// Each enable stops an earlier loop still running and calls LoopScale again.
    /// </summary>
    private void OnEnable() {
        btnLearn.transform.DOKill();
        LoopScale();
        // Both URLs must be non-empty; with either missing no popup is shown on this enable.
        if (!string.IsNullOrEmpty(GlobalConfig.Instance.adsImageUrl) && !string.IsNullOrEmpty(GlobalConfig.Instance.adsLinkUrl)) {
            UIManager.Instance.ShowPopupUI(PopupUI.PopupAdsImage);
        }
    }

    /// <summary>
    /// Peak scale of the pulse, 5% larger than normal.
    /// </summary>
    private Vector3 m_learnScale = new Vector3(1.05f,1.05f,1.05f);

    


    // Update is called once per frame
    void Update () {
		
	}

    /// <summary>
    /// One cycle lasts one second: 0.5 s up to m_learnScale, then 0.5 s back to Vector3.one, each
    /// OnComplete flipping _loopEnd and calling this method again.
    /// </summary>
    private void LoopScale() {
        if (!_loopEnd) {
            btnLearn.transform.DOScale(m_learnScale, 0.5f).OnComplete(() => {
                _loopEnd = true;
                LoopScale();
            });
        }
        else {
            btnLearn.transform.DOScale(Vector3.one, 0.5f).OnComplete(() => {
                _loopEnd = false;
                LoopScale();
            });
        }
    }


	private void onQuWeiShiZiClick() {
        UIManager.Instance.ShowUI(UIMenu.InterestingLiteracyUI);
	}

	private void onKanTuShiZiClick() {
		UIManager.Instance.ShowUI(UIMenu.PictureLiteracyUI);
        AudioManager.Instance.PlayAudio(Audio.Flashcards);
    }

	private void onZiTieLianXiClick() {
        UIManager.Instance.ShowUI(UIMenu.CopybookPracticeUI);
        AudioManager.Instance.PlayAudio(Audio.Xiaoxieyixie);
    }

	private void onGuShiClick() {
        UIManager.Instance.ShowUI(UIMenu.WatchAnimationUI);
        AudioManager.Instance.PlayAudio(Audio.Animation);
    }
	private void onSheZhiClick() {
        // The static flag is set before the verification popup is shown; the settings screen
        // follows the same order.
        PopupParentalVerification.needShowSettingUI = true;
		UIManager.Instance.ShowPopupUI(PopupUI.PopupParentalVerification);
	}
    private void onBtnLearnClick() {
        UIManager.Instance.ShowPopupUI(PopupUI.PopupGoToLearn);
    }
    private void OnBtnQRCodeClick() {
        UIManager.Instance.ShowUI(UIMenu.QRCodeUI);
        // The screen is shown before StartScanning is called on its QRCodeUI component; that
        // screen closes itself and comes back to the main menu.
        var qrCodeUI = UIManager.Instance.GetUI(UIMenu.QRCodeUI).GetComponent<QRCodeUI>();
        qrCodeUI.StartScanning();
    }
}
