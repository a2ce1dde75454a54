/*
 * Plays one video at a time from a list of entries read from GlobalConfig, with back, play and
 * pause buttons and a bar whose width follows playback. Each time the panel is enabled, InitData
 * destroys the old item objects, builds one item per entry under the container and starts the
 * first entry. Starting an entry, from InitData or from the item click event, points the
 * VideoPlayer at its URL and prepares it. OnPrepared then starts playback and sets m_isPlaying,
 * which Update, the play button and the pause button all read.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Video;

public class AnimationContentUI : MonoBehaviour
{
    [SerializeField]
    private Button btnBack;
    [SerializeField]
    private Button btnPlay;
    [SerializeField]
    private Button btnPause;
    [SerializeField]
    private Button btnFullScreen;

    [SerializeField]
    private VideoPlayer videoPlayer;

    [SerializeField]
    private GameObject prepareObj;

    [SerializeField]
    private GameObject progressBar;

    [SerializeField]
    private Transform container;

    [SerializeField]
    private GameObject itemRes;

    private bool m_isPause = false;

    private List<AnimationContentItem> _itemList;

    private float progressBarWidth;
    private float progressBarHeight;

    private bool m_isPlaying = false;

    private Vector2 progressSize;

    private AnimationContentData _currentContentData;

    void Awake()
    {

        btnBack.onClick.AddListener(OnBtnBackClick);
        btnPlay.onClick.AddListener(OnBtnPlayClick);
        btnPause.onClick.AddListener(OnBtnPauseClick);
        btnFullScreen.onClick.AddListener(OnBtnFullScreenClick);
        btnFullScreen.gameObject.SetActive(false);

        // The full bar size is captured here, before any resizing, because ClearItemList later
        // shrinks the bar to width 1.
        Vector2 pSize = progressBar.GetComponent<RectTransform>().sizeDelta;
        progressBarWidth = pSize.x;
        progressBarHeight = pSize.y;

        progressSize = new Vector2();

        _itemList = new List<AnimationContentItem>();

        EventManager.RegisterEvent(this, EventSignal.AnmationContentIndex, OnItemClickEvent);
    }

    void Start()
    {

    }

    void OnEnable()
    {

        InitData();
    }

    void Update()
    {
        //播放进度.
        if (m_isPlaying && videoPlayer.frameCount > 0)
        {
            float playTime = videoPlayer.frame;
            float totalTime = videoPlayer.frameCount;

            //进度.
            progressSize.x = (playTime / totalTime) * progressBarWidth;
            progressSize.y = progressBarHeight;

            progressBar.GetComponent<RectTransform>().sizeDelta = progressSize;

            // With 300 frames, reaching frame 299 stops tracking, and the bar keeps its last
            // computed width until the next entry starts.
            if (playTime >= totalTime - 1)
            {
                m_isPlaying = false;
            }
        }
    }

    void OnDisable()
    {
        // Rewinds and stops the player and clears the pause flag on disable; OnEnable then
        // rebuilds the list and prepares the first entry again.
        videoPlayer.time = 0;
        videoPlayer.Pause();
        videoPlayer.Stop();

        m_isPause = false;
    }


    public void InitData()
    {
        ClearItemList();

        prepareObj.SetActive(true);

        List<AnimationContentData> dataList = GlobalConfig.Instance.animationContentDataList;
        if (null== dataList)
        {
            return;
        }

        for (int i = 0; i < dataList.Count; i++)
        {
            GameObject item = Instantiate<GameObject>(itemRes, container);
            AnimationContentItem aci = item.GetComponent<AnimationContentItem>();
            aci.Init(dataList[i]);
            _itemList.Add(aci);
        }

        // Starts the first entry the same way a click on its item would.
        _currentContentData = dataList[0];
        OnItemClickEvent(_currentContentData);
    }

    private void ClearItemList()
    {
        for (int i = 0; i < _itemList.Count; i++)
        {
            Destroy(_itemList[i].gameObject);
        }

        _itemList.Clear();


        // Shrinks the bar to width 1 and clears the playing flag, so Update stops resizing it
        // until the next video is prepared.
        Vector2 pSize = new Vector2(1, progressBarHeight);
        progressBar.GetComponent<RectTransform>().sizeDelta = pSize; 

        m_isPlaying = false;
    }


    private void OnBtnBackClick()
    {
        AudioManager.Instance.PlayAudio(Audio.Animation);
        UIManager.Instance.ShowUI(UIMenu.WatchAnimationUI);
    }

    private void OnBtnPlayClick()
    {
        // Resume acts only on a video that OnPrepared started and the pause button halted; any
        // other click does nothing.
        if (m_isPlaying)
        {
            if (m_isPause)
            {
                videoPlayer.Play();
                m_isPause = false;
            }
        }
    }


    private void OnBtnPauseClick()
    {
        if (m_isPlaying)
        {
            if (!m_isPause)
            {
                videoPlayer.Pause();
                m_isPause = true;
            }
        }

    }

    private void OnBtnFullScreenClick()
    {


    }


    /// <summary>
    /// item的单击事件.
    /// </summary>
    /// <param name="arg"></param>
    private void OnItemClickEvent(BaseObject arg = null)
    {
        // The argument must be an AnimationContentData, because the URL below is read from the
        // result of this cast.
        _currentContentData = arg as AnimationContentData;

        prepareObj.SetActive(true);

        // Stops the target audio source and the player before switching the URL, then waits for
        // OnPrepared instead of playing at once.
        AudioSource audioSource = videoPlayer.GetTargetAudioSource(0);
        if (audioSource != null)
        {
            audioSource.Stop();
        }

        videoPlayer.Stop();
        videoPlayer.url = _currentContentData.videoUrl;
        videoPlayer.prepareCompleted += OnPrepared;
        videoPlayer.Prepare();

    }


    private void OnPrepared(VideoPlayer videoPlayer)
    {
        Debug.Log("video prepare completed!!");

        prepareObj.SetActive(false);

        videoPlayer.prepareCompleted -= OnPrepared;

        // Starts from frame 1 and marks the state as playing and unpaused, which turns on the
        // progress updates and the pause button.
        videoPlayer.frame = 1;
        videoPlayer.Play();

        m_isPause = false;

        m_isPlaying = true;
    }


}
