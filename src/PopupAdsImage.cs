/*
 * Shows an advertisement popup. The picture is downloaded once from the configured image URL and
 * cached in adsSprite, and it bobs up and down in an endless DOTween loop. Each enable reads the
 * link target again from GlobalConfig. A click on the picture closes the popup and then acts on
 * that target: two fixed strings open an in-app page or a mini-program share, and any other value
 * is opened as a web URL.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

public class PopupAdsImage : MonoBehaviour
{
    [SerializeField]
    private Image adsImage;
    [SerializeField]
    private Button btnAds;
    [SerializeField]
    private Button btnClose;
    private Sprite adsSprite;
    private string adsUrl;

    /// <summary>
    /// Local positions the picture swings between; each leg of the loop lasts one second.
    /// </summary>
    private Vector3 moveStartPosition = new Vector3(0f, 5f, 0f);
    private Vector3 moveEndPosition = new Vector3(0f, -5f, 0f);
    /// <summary>
    /// Chooses which end the next tween heads for: false moves toward moveEndPosition, and true
    /// moves back toward moveStartPosition.
    /// </summary>
    private bool _isMoveEnd = false;

    private void Awake()
    {
        btnAds.onClick.AddListener(OnBtnAdsClick);
        btnClose.onClick.AddListener(OnBtnCloseClick);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void OnEnable()
    {
        // Settings are read on every enable, so a changed config takes effect the next time the
        // popup opens.
        string adsImageUrl = GlobalConfig.Instance.adsImageUrl;
        adsUrl = GlobalConfig.Instance.adsLinkUrl;

        if (adsSprite == null)
        {
            StartCoroutine(LoadAdsImage(adsImageUrl));
        }
        else
        {
            adsImage.sprite = adsSprite;
        }
        // Each enable restarts the tween chain, which restarts itself from every OnComplete.
        this.adsImage.transform.DOKill();
        LoopMove();
    }

    /// <summary>
    /// Flips _isMoveEnd in each completion callback and calls itself again, so one call keeps the
    /// loop running until the tweens on the transform are killed.
    /// </summary>
    private void LoopMove()
    {
        if (!_isMoveEnd)
        {
            this.adsImage.transform.DOLocalMove(moveEndPosition, 1.0f).OnComplete(delegate
            {
                _isMoveEnd = true;
                LoopMove();
            });
        }
        else
        {
            this.adsImage.transform.DOLocalMove(moveStartPosition, 1.0f).OnComplete(delegate
            {
                _isMoveEnd = false;
                LoopMove();
            });
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator LoadAdsImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        // A failed download caches nothing, so the next opening tries again.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }

        Texture2D tex2d = www.texture;
        // The rect covers the whole downloaded texture, and the pivot (0,0) anchors the sprite at
        // its bottom-left corner.
        adsSprite = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0, 0));
        adsImage.sprite = adsSprite;

        www.Dispose();
        www = null;
    }

    private void OnBtnAdsClick()
    {
        OnBtnCloseClick();
        // Compares against the adsUrl read at the last enable; the fallback opens the link read
        // fresh from GlobalConfig.
        if (adsUrl == "OpenVipPage")
        {
            UIManager.Instance.ShowUI(UIMenu.SettingUI);
            UIManager.Instance.ShowPopupUI(PopupUI.PopupVipPage);
        }
        else if (adsUrl == "OpenMiniProgram")
        {
            SDKManager.Instance.ShareWeChatMiniProgram();
        }
        else
        {
            Application.OpenURL(GlobalConfig.Instance.adsLinkUrl);
        }
    }

    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupAdsImage);
    }
}
