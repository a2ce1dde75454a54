/*
 * Loading popup for downloadable content. StartLoading picks a numbered background; if the assets
 * are missing, it starts the download and Update draws the progress bar and percentage each frame.
 * When the downloaded size reaches the total, a one-second real-time delay passes before the data
 * is marked downloaded in GlobalConfig. The matching screen then opens: the literacy content
 * screen for LiteracyContentData, or the item ads screen for PictureLiteracyData. Content that is
 * already downloaded goes straight to that screen, and either way the popup closes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupLoadingAsset : MonoBehaviour
{
    [SerializeField]
    private Image backGroundImage;
    [SerializeField]
    private Image loadingProgressImage;
    [SerializeField]
    private Image loadingBgImage;
    [SerializeField]
    private Text loadingText;

    private DownLoadData _downLoadData;
    private bool _startLoading;
    private float _startDelayTime;
    /// <summary>
    /// Seconds of real time to wait after the download completes before switching screens.
    /// </summary>
    private float _delayShowTime = 1f;

    private ItemAdsData m_SelectedItemAdsData;

    private float fakeProgress;
    private float progressBarWidth, progressBarHeight;
    Vector2 _progressBarVec;

    private void Awake()
    {
        _progressBarVec = new Vector2();
        // The bar's full size is read once here; Update scales only the width by progress.
        progressBarWidth = loadingProgressImage.GetComponent<RectTransform>().sizeDelta.x;
        progressBarHeight = loadingProgressImage.GetComponent<RectTransform>().sizeDelta.y;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (_startLoading)
        {
            float downLoadSize = ResourceManager.Instance.DownLoadingContentProgress(_downLoadData.id);
            float totalSize = ResourceManager.Instance.totalContentProgressById(_downLoadData.id);
            // For example, 3 MB of 12 gives 0.25, so the bar fills a quarter of its full width and
            // the text reads 25%.
            float progress = downLoadSize / totalSize;
            float loadingSize = progress * progressBarWidth;
            _progressBarVec.x = loadingSize;
            _progressBarVec.y = progressBarHeight;

            loadingProgressImage.transform.GetComponent<RectTransform>().sizeDelta = _progressBarVec;
            loadingText.text = Mathf.FloorToInt(progress * 100).ToString() + "%";
            if (downLoadSize >= totalSize)
            {
                //由于ui界面的图片处理有延迟需要延迟下
                if (_startDelayTime == 0f)
                {
                    _startDelayTime = Time.realtimeSinceStartup;
                }
                float curTime = Time.realtimeSinceStartup;
                if (curTime - _startDelayTime >= _delayShowTime)
                {
                    _startLoading = false;

                    if (_downLoadData is LiteracyContentData)
                    {
                        GlobalConfig.Instance.SetLiteracyContentDataDownloaded(_downLoadData.id);
                    }
                    else if (_downLoadData is PictureLiteracyData)
                    {
                        GlobalConfig.Instance.SetPictureLiteracyDataDownloaded(_downLoadData.id);
                    }

                    ShowContentUI();
                }
            }
        }
    }

    public void StartLoading(DownLoadData data,int index = 0,ItemAdsData selectedItemAdsData = null)
    {
        _downLoadData = data;
        m_SelectedItemAdsData = selectedItemAdsData;
        _startDelayTime = 0f;
        fakeProgress = 0f;

        // Index 0 loads load_bg1, index 1 loads load_bg2, and so on.
        string path = "Texture/popupLoadingUI/load_bg" + (index + 1);
        backGroundImage.sprite = Resources.Load<Sprite>(path);

        if (!_downLoadData.hasAssetDownloaded)
        {
            _startLoading = true;
            ResourceManager.Instance.StartDownloadContent(data.id);
        }
        else
        {
            ShowContentUI();
        }

        // Runs on both branches: after the download request, or after the screen has already been
        // shown.
        ResourceManager.Instance.StartReDownLoad();
    }

    private void ShowContentUI()
    {
        // Any other DownLoadData type opens no screen, but the popup still closes.
        if (_downLoadData is LiteracyContentData)
        {
            UIManager.Instance.ShowUI(UIMenu.LiteracyContentUI);
            LiteracyContentUI literacyContentUI = UIManager.Instance.GetUI(UIMenu.LiteracyContentUI).GetComponent<LiteracyContentUI>();
            literacyContentUI.InitData(_downLoadData as LiteracyContentData);
        }
        else if (_downLoadData is PictureLiteracyData)
        {
            UIManager.Instance.ShowUI(UIMenu.WatchItemAdsUI);
            WatchItemAdsUI watchItemAdsUI = UIManager.Instance.GetUI(UIMenu.WatchItemAdsUI).GetComponent<WatchItemAdsUI>();
            watchItemAdsUI.InitData((_downLoadData as PictureLiteracyData).itemList, m_SelectedItemAdsData);
        }

        UIManager.Instance.ClosePopupUI(PopupUI.PopupLoadingAsset);
    }
}
