/*
 * Drives a video-item screen. InitData creates one widget per data entry. Selecting an item
 * through ClickCallBack stops the current video and prepares the item's URL, and OnPrepared then
 * starts looped playback. While playing, Update stretches the progress bar by the frame ratio.
 * Word buttons pause the video and open a copybook practice popup for that word, and the
 * PausePlayVideo and ContinuePlayVideo events let other UI pause and resume playback.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class WatchItemAdsUI : MonoBehaviour
{
    [SerializeField] private Button btnBack;
    [SerializeField] private Button btnSetting;
    [SerializeField] private Button btnLeft;
    [SerializeField] private Button btnRight;
    [SerializeField] private Button btnPlay;
    [SerializeField] private Button btnPause;
    [SerializeField] private GameObject progressBar;
    /// <summary>
    /// Local positions the hint hand tweens between, one second each way.
    /// </summary>
    private Vector3 handStartPosition = new Vector3(830, 160, 0);
    private Vector3 handEndPosition = new Vector3(850, 110, 0);
    [SerializeField] private Image handImage;
    [SerializeField] private Transform scrollViewContainer;
    [SerializeField] private Text titleTxt;
    [SerializeField] private GameObject itemRes;
    [SerializeField] private VideoPlayer videoPlayer;
    [SerializeField] private RawImage rawImage;
    [SerializeField] private Camera videoCamera;
    [SerializeField] private GameObject prepareObj;
    [SerializeField] private List<GameObject> wordItemList;
    [SerializeField] private List<Image> wordImageList;

    private List<ItemAdsData> _itemAdsDataList;
    private ItemAdsData m_ItemAdsData;
    private List<WatchAdsItem> _itemList;
    private int _currentIndex;
    private bool _isHandMoveEnd;
    private Rect _fullScreenRect = new Rect(0, 0, 1, 1);
    private Rect _normalRect = new Rect(0.15f, 0.23f, 0.6f, 0.6f);
    private bool _isFullScreen;
    private bool m_isPause;
    private bool m_isPlaying;
    private Vector2 progressSize;
    private float progressBarWidth;
    private float progressBarHeight;
    private bool _useRawImageVideoMethod = true;

    void Awake()
    {
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnLeft.onClick.AddListener(OnBtnLeftClick);
        btnRight.onClick.AddListener(OnBtnRightClick);
        btnSetting.onClick.AddListener(OnBtnSettingClick);
        btnLeft.gameObject.SetActive(false);
        btnRight.gameObject.SetActive(false);
        btnPlay.onClick.AddListener(OnBtnPlayClick);
        btnPause.onClick.AddListener(OnBtnPauseClick);

        // The bar's full size is cached here; Update scales its width from zero up to this.
        Vector2 size = progressBar.GetComponent<RectTransform>().sizeDelta;
        progressBarWidth = size.x;
        progressBarHeight = size.y;
        progressSize = new Vector2();

        _itemList = new List<WatchAdsItem>();
        for (int i = 0; i < wordItemList.Count; i++)
        {
            Button btnWordItem = wordItemList[i].GetComponent<Button>();
            // `btnWordItem` is declared inside the loop, so each lambda captures its own button
            // rather than the last one.
            btnWordItem.onClick.AddListener(() => OnBtnWordClick(btnWordItem.gameObject));
        }
        EventManager.RegisterEvent(this, EventSignal.PausePlayVideo, OnPausePlayVideo);
        EventManager.RegisterEvent(this, EventSignal.ContinuePlayVideo, OnContinuePlayVideo);
    }

    void Start()
    {

    }

    void Update()
    {
        // While offline the title is overwritten every frame; ClickCallBack clears it.
        bool noInternet = Application.internetReachability == NetworkReachability.NotReachable;
        if (noInternet)
        {
            titleTxt.text = "can't play video url, please connect a network!";
        }

        // The frameCount check avoids dividing by zero before a clip is known. Example: frame 150
        // of 300 with a 600-wide bar gives width 300. Reaching the last frame clears m_isPlaying,
        // which stops the bar updates and disables the play and pause buttons.
        if (m_isPlaying && videoPlayer.frameCount > 0)
        {
            float frame = videoPlayer.frame;
            float totalFrame = videoPlayer.frameCount;
            progressSize.x = frame / totalFrame * progressBarWidth;
            progressSize.y = progressBarHeight;
            progressBar.GetComponent<RectTransform>().sizeDelta = progressSize;
            if (frame >= totalFrame)
            {
                m_isPlaying = false;
            }
        }
    }

    private void OnDisable()
    {
        // Resets the player on disable so that re-enabling does not resume the old clip.
        if (this.videoPlayer != null)
        {
            this.videoPlayer.time = 0;
            this.videoPlayer.isLooping = false;
            this.videoPlayer.Stop();
        }
    }

    public void InitData(List<ItemAdsData> list, ItemAdsData selectedItemAdsData = null)
    {
        ClearList();
        m_isPlaying = false;
        _itemAdsDataList = list;
        // Each list starts at its first item. An empty list throws here.
        _currentIndex = 0;
        m_ItemAdsData = _itemAdsDataList[_currentIndex];
        for (int i = 0; i < list.Count; i++)
        {
            // Widgets are created in list order, so _itemList indexes line up with
            // _itemAdsDataList.
            GameObject itemObj = Instantiate(itemRes, scrollViewContainer);
            WatchAdsItem item = itemObj.GetComponent<WatchAdsItem>();
            item.Init(list[i], ClickCallBack, OnBuyItemAdsDataSuccess);
            _itemList.Add(item);
        }
        _itemList[_currentIndex].OnSelected();
        btnLeft.interactable = false;
        btnRight.interactable = true;
        // Restarts the hint-hand tween, which reschedules itself on every completion.
        handImage.transform.DOKill();
        HandLoopMove();
        if (selectedItemAdsData != null)
        {
            // A preselected item starts preparing its video immediately, replacing the default
            // first item.
            ClickCallBack(selectedItemAdsData);
        }
    }

    private void OnBuyItemAdsDataSuccess()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupBuyItem, false);
        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].OnBuyItemSuccessCallBack();
        }
    }

    /// <summary>
    /// Adds the chosen item to the history, clears every item's selection, stops current video
    /// and audio, and starts preparing the chosen video. Playback begins in OnPrepared.
    /// </summary>
    public void ClickCallBack(ItemAdsData data)
    {
        UsersManager.Instance.AddHistory(data.name, data.iconUrl);
        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].ClearSelectedState();
        }
        titleTxt.text = string.Empty;
        prepareObj.SetActive(true);
        videoPlayer.isLooping = false;
        videoPlayer.Stop();
        AudioSource audioSource = videoPlayer.GetTargetAudioSource(0);
        if (audioSource != null)
        {
            audioSource.Stop();
        }
        for (int i = 0; i < _itemAdsDataList.Count; i++)
        {
            // The first item with a matching name sets the index; with no match the previous
            // index, and so m_ItemAdsData, is kept.
            if (_itemAdsDataList[i].name == data.name)
            {
                _currentIndex = i;
                break;
            }
        }
        m_ItemAdsData = _itemAdsDataList[_currentIndex];
        if (data.videoUrl != string.Empty)
        {
            videoPlayer.url = data.videoUrl;
            // OnPrepared unsubscribes itself once it runs.
            videoPlayer.prepareCompleted += OnPrepared;
            videoPlayer.Prepare();
        }
        else
        {
            DebugUI.instance.LogMessage("video url is empty, please config the video url!");
        }
        // There are three word slots. Slots past the word count are hidden: with two words, slots
        // 0 and 1 show icons and slot 2 is hidden.
        for (int i = 0; i < 3; i++)
        {
            if (i < data.wordList.Count)
            {
                wordItemList[i].GetComponentInChildren<Text>().text = string.Empty;
                wordImageList[i].sprite = data.wordList[i].iconResourceData.picture;
            }
            wordItemList[i].SetActive(i < data.wordList.Count);
        }
    }

    private void OnPrepared(VideoPlayer videoPlayer)
    {
        Debug.Log("video prepare completed!!");
        prepareObj.SetActive(false);
        videoPlayer.prepareCompleted -= OnPrepared;
        // Starts from frame 1 and sets m_isPlaying so Update and the play and pause buttons take
        // effect.
        videoPlayer.frame = 1;
        videoPlayer.Play();
        videoPlayer.isLooping = true;
        m_isPause = false;
        m_isPlaying = true;
    }

    private void ClearList()
    {
        for (int i = 0; i < _itemList.Count; i++)
        {
            Destroy(_itemList[i].gameObject);
        }
        _itemList.Clear();
    }

    private void HandLoopMove()
    {
        // Each tween's completion flips _isHandMoveEnd and starts the opposite move, giving an
        // endless back-and-forth.
        if (!_isHandMoveEnd)
        {
            handImage.transform.DOLocalMove(handEndPosition, 1).OnComplete(() =>
            {
                _isHandMoveEnd = true;
                HandLoopMove();
            });
        }
        else
        {
            handImage.transform.DOLocalMove(handStartPosition, 1).OnComplete(() =>
            {
                _isHandMoveEnd = false;
                HandLoopMove();
            });
        }
    }
    #region 按钮点击

    private void OnBtnBackClick()
    {
        UIManager.Instance.ShowUI(UIMenu.PictureLiteracyUI);
    }

    private void OnBtnLeftClick()
    {
        // Below zero the index is put back to 0; reaching 0 disables the left button.
        --_currentIndex;
        if (_currentIndex >= 0)
        {
            btnRight.interactable = true;
            _itemList[_currentIndex].OnSelected();
            if (_currentIndex == 0)
            {
                btnLeft.interactable = false;
            }
        }
        else
        {
            btnLeft.interactable = true;
            _currentIndex = 0;
        }
        Debug.Log("video index :: " + _currentIndex);
    }

    private void OnBtnRightClick()
    {
        // There is no upper bound check; the index stays in range only because the right button
        // becomes non-interactable at the last widget. With 3 items, index 1 moves to 2 and
        // disables it.
        ++_currentIndex;
        btnLeft.interactable = true;
        _itemList[_currentIndex].OnSelected();
        if (_currentIndex == _itemList.Count - 1)
        {
            btnRight.interactable = false;
            _currentIndex = _itemList.Count - 1;
        }
        Debug.Log("video index :: " + _currentIndex);
    }

    private void OnBtnPlayClick()
    {
        // Play and pause act only while a clip is playing, and m_isPause stops either one from
        // repeating.
        if (m_isPlaying && m_isPause)
        {
            videoPlayer.Play();
            m_isPause = false;
        }
    }

    private void OnBtnPauseClick()
    {
        if (m_isPlaying && !m_isPause)
        {
            videoPlayer.Pause();
            m_isPause = true;
        }
    }

    private void OnBtnWordClick(GameObject go)
    {
        if (!videoPlayer.isPrepared)
            return;
        videoPlayer.Pause();
        if (videoCamera.gameObject.activeSelf)
        {
            // The camera depth drops to 0 while the popup is open; OnContinuePlayVideo sets it
            // back to 2.
            videoCamera.depth = 0;
        }
        // The button name's second '_'-separated part is parsed as the index into the current
        // item's word list, so a name like "x_2" selects word 2.
        string[] items = go.name.Split('_');
        int index = int.Parse(items[1]);
        WordData wordData = m_ItemAdsData.wordList[index];
        string word = wordData.word;
        CopybookPracticeData copybookPracticeData = GlobalConfig.Instance.GetCopyBookPracticeData(word);
        if (copybookPracticeData != null)
        {
            GameObject obj = UIManager.Instance.ShowPopupUI(PopupUI.PopupCopybookPractice);
            obj.GetComponent<PopupCopybookPractice>().InitData(copybookPracticeData, wordData, null);
        }
        else
        {
            // Without practice data for the word there is no popup, so playback resumes at once.
            OnContinuePlayVideo();
        }
    }

    private void OnBtnSettingClick()
    {
        PopupParentalVerification.needShowSettingUI = true;
        UIManager.Instance.ShowPopupUI(PopupUI.PopupParentalVerification);
    }
    #endregion

    private void OnPausePlayVideo(BaseObject arg = null)
    {
        // m_isPause is left unchanged, so the play button alone cannot resume from this pause.
        this.videoPlayer.Pause();
    }

    private void OnContinuePlayVideo(BaseObject arg = null)
    {
        if (videoCamera.gameObject.activeSelf)
        {
            videoCamera.depth = 2;
        }
        this.videoPlayer.Play();
    }
}
