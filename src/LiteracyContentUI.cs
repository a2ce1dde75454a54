/*
 * Runs one picture-literacy round. InitData resets state, sets up the pictures and the bottom
 * words, and lays out one Image per correct picture in a row. A girl slides in and plays the start
 * audio; when it ends she slides out and Play picks an unanswered question at random. Play then
 * slides in the video and tips panel and prepares the video. Update watches for the last frame;
 * after 3 s the panel slides out and a narration plays. A correct word click flies the matching
 * picture to endPos and leads to the next question or, after the last one, the win popup.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// 看图识字内容
/// </summary>
public class LiteracyContentUI : MonoBehaviour
{
    [SerializeField]
    private Button btnBack;
    /// <summary>
    /// Each Image's parent holds the word Button, and the parent's name must carry the word index
    /// after an underscore.
    /// </summary>
    [SerializeField]
    private Image[] bottomWordList;
    [SerializeField]
    private GameObject prepareObj;
    [SerializeField]
    private VideoPlayer videoPlayer;
    [SerializeField]
    private GameObject videoObject;
    [SerializeField]
    private RawImage rawImage;
    [SerializeField]
    private GameObject tipsObject;
    [SerializeField]
    private GameObject girlAnimationObject;
    [SerializeField]
    private GameObject successObject;
    [SerializeField]
    private PictureSequence successSequence;
    [SerializeField]
    private PictureSequence contentSequence;
    [SerializeField]
    private GameObject contentObject;
    [SerializeField]
    private Image tips;
    [SerializeField]
    private Image backGroundImage;
    [SerializeField]
    private GameObject imagesParent;

    private LiteracyContentData _data;
    private AnswerData _currentAnswerData;
    private GameObject _currentPlayImage;
    /// <summary>
    /// The sum of cpjifen from correct clicks, awarded only when the round is won.
    /// </summary>
    private int _totalPoint;
    private int _answerIndex;
    /// <summary>
    /// Holds the answerDataList indexes already asked. The same index picks the picture from
    /// _correctImageList, so the two lists share one order.
    /// </summary>
    private List<int> _hasAnsweredList;
    private bool _isPlayingVideo;
    private bool _isGirlSaying;
    private List<GameObject> _correctImageList;

    private string _rootPath = "Texture/literacyContentUI/content";
    private Texture2D blackTexture;

    /// <summary>
    /// A start position is where a panel rests while hidden, and an end position is where it rests
    /// while shown.
    /// </summary>
    private Vector3 tipsStartPosition = new Vector3(720f, -900f, 0f);
    private Vector3 videoStartPosition = new Vector3(0f, 1300f, 0f);
    private Vector3 tipsEndPosition = new Vector3(720f, -240f, 0f);
    private Vector3 videoEndPosition = new Vector3(0f, 0f, 0f);
    private Vector3 girlDisappearPosition = new Vector3(1000f, 0f, 0f);

    void Awake()
    {
        for (int i = 0; i < bottomWordList.Length; i++)
        {
            Button btnWord = bottomWordList[i].transform.parent.GetComponent<Button>();
            // btnWord is declared inside the loop, so each listener captures its own button.
            btnWord.onClick.AddListener(() => { OnBtnWordClick(btnWord.gameObject); });
        }
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnBack.gameObject.SetActive(false);

        _correctImageList = new List<GameObject>();
        _hasAnsweredList = new List<int>();
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        //当视频正在播放时，检查是否播放完成
        if (_isPlayingVideo && videoPlayer.frameCount > 0)
        {
            // The end is detected at the last frame, frameCount - 1. frameCount stays 0 until the
            // video is prepared, so the check is skipped until then.
            long frame = videoPlayer.frame;
            long frameCount = (long)videoPlayer.frameCount;
            if (frame >= frameCount - 1)
            {
                Debug.Log("video play end");
                // Clearing _isPlayingVideo makes the end check fire only once per video.
                videoPlayer.Pause();
                StartCoroutine(delayVideoPlayEnd());
                _isPlayingVideo = false;
            }
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < _correctImageList.Count; i++)
        {
            Destroy(_correctImageList[i]);
        }
        _correctImageList.Clear();
        _currentPlayImage = null;
        AudioManager.Instance.StopAllAudio();
        StopAllCoroutines();
        // KillAll stops every DOTween tween in the app, not only this screen's, without completing
        // them.
        DOTween.KillAll(false);
        videoPlayer.time = 0;
        videoPlayer.Pause();
    }

    public void InitData(LiteracyContentData data)
    {
        _data = data;
        // The answers are shuffled before any question is drawn.
        _data.RandomAnswerList();
        _hasAnsweredList.Clear();
        _totalPoint = 0;
        _isPlayingVideo = false;
        // Word clicks are ignored from this point until the girl's slide-out ends.
        _isGirlSaying = true;
        videoObject.transform.localPosition = videoStartPosition;
        tipsObject.transform.localPosition = tipsStartPosition;
        successObject.SetActive(false);
        contentObject.SetActive(true);
        prepareObj.SetActive(true);
        girlAnimationObject.transform.localPosition = girlDisappearPosition;
        backGroundImage.sprite = _data.bgPicture.picture;
        backGroundImage.SetNativeSize();

        for (int i = 0; i < _data.contentPicturesCount; i++)
        {
            // Each content picture is registered with its index and the total count.
            contentSequence.SetImageList(_data.contentPicturesList[i].picture, i, _data.contentPicturesCount, 0);
        }

        for (int i = 0; i < bottomWordList.Length; i++)
        {
            // wordPicList needs at least as many entries as bottomWordList.
            bottomWordList[i].sprite = _data.wordPicList[i].picture;
            bottomWordList[i].SetNativeSize();
            Button btnWord = bottomWordList[i].transform.parent.GetComponent<Button>();
            btnWord.interactable = true;
        }

        for (int i = 0; i < _data.successPicturesCount; i++)
        {
            successSequence.SetImageList(_data.successPicturesList[i].picture, i, _data.successPicturesCount, 0);
        }

        for (int i = 0; i < _data.correctPicList.Count; i++)
        {
            GameObject imageObj = new GameObject("Image" + i);
            Image image = imageObj.AddComponent<Image>();
            // Setting parent keeps the world transform, so the scale is reset to one and the
            // position is set afterwards.
            imageObj.transform.parent = imagesParent.transform;
            imageObj.transform.localScale = Vector3.one;
            image.sprite = _data.correctPicList[i].picture;
            Vector3 localPosition = new Vector3(0f, -220f, 0f);
            // The slots sit at y -220 with x at -450, -220, 0, 220 and 450. For example, i = 3
            // gives (220, -220), and a sixth picture would stay at x 0.
            switch (i)
            {
                case 0:
                    localPosition.x = -450f;
                    break;
                case 1:
                    localPosition.x = -220f;
                    break;
                case 2:
                    localPosition.x = 0f;
                    break;
                case 3:
                    localPosition.x = 220f;
                    break;
                case 4:
                    localPosition.x = 450f;
                    break;
            }
            imageObj.transform.localPosition = localPosition;
            _correctImageList.Add(imageObj);
        }

        // The girl slides in over 0.5 s. While she slides in and talks, word clicks are ignored.
        // When her audio ends, she slides out and the first question starts.
        girlAnimationObject.transform.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() =>
        {
            girlAnimationObject.GetComponent<PictureSequence>().StartPlayAnimation();
            AudioManager.Instance.PlayAudio(_data.startAudio.audioSource, false, OnAudioPlayEndEvent);
            _isGirlSaying = true;
        });

    }

    private void OnAudioPlayEndEvent()
    {
        girlAnimationObject.transform.DOLocalMove(girlDisappearPosition, 0.5f).OnComplete(() =>
        {
            _isGirlSaying = false;
            girlAnimationObject.GetComponent<PictureSequence>().Reset();
            Play();
        });
    }

    public void Play()
    {
        do
        {
            // Random.Range excludes its upper bound, so 4 answers draw from 0 to 3. Draws repeat
            // until an unasked index comes up.
            _answerIndex = UnityEngine.Random.Range(0, _data.answerDataList.Count);
            if (!_hasAnsweredList.Contains(_answerIndex))
            {
                _hasAnsweredList.Add(_answerIndex);
                break;
            }
        } while (_hasAnsweredList.Contains(_answerIndex));
        _currentAnswerData = _data.answerDataList[_answerIndex];
        ShowVideoTips(true);
        tips.sprite = _currentAnswerData.pictureData.picture;
        _currentPlayImage = _correctImageList[_answerIndex];
    }

    private void OnBtnWordClick(GameObject go)
    {
        if (_isGirlSaying)
            return;
        // A name such as "Btn_2" splits into "Btn" and "2", so parts[1] is the word index.
        string[] parts = go.name.Split(new char[1] { '_' });
        int wordIndex = int.Parse(parts[1]);
        if (wordIndex == _currentAnswerData.correct)
        {
            PlayCorrectAnimation();
            _totalPoint += _currentAnswerData.cpjifen;
            AudioManager.Instance.PlayAudio(Audio.Answer);
            // Only a correct word is disabled. A wrong click just plays the incorrect sound.
            go.GetComponent<Button>().interactable = false;
        }
        else
        {
            AudioManager.Instance.PlayAudio(Audio.Incorrect);
        }
    }

    /// <summary>
    /// 判断为回答正确后播放的飞入动画
    /// </summary>
    private void PlayCorrectAnimation()
    {
        if (_currentPlayImage != null)
        {
            // The picture takes its native size, then flies for 0.6 s.
            _currentPlayImage.GetComponent<Image>().SetNativeSize();
            _currentPlayImage.transform.DOLocalMove(_currentAnswerData.endPos, 0.6f).OnComplete(() =>
            {
                // The round ends once every answer index has been recorded.
                if (_hasAnsweredList.Count >= _data.answerDataList.Count)
                {
                    contentObject.SetActive(false);
                    successObject.SetActive(true);
                    for (int i = 0; i < _correctImageList.Count; i++)
                    {
                        _correctImageList[i].SetActive(false);
                    }
                    StartCoroutine(delayShowWinPage());
                }
                else
                {
                    StartCoroutine(delayShowNextQuestion());
                }
            });
        }
    }

    private void ShowVideoTips(bool show)
    {
        float time = 0.6f;
        if (show)
        {
            prepareObj.SetActive(true);
            videoObject.transform.DOLocalMove(videoEndPosition, time).OnComplete(() =>
            {
                // The URL is set only after the panel finishes sliding in.
                videoPlayer.url = _currentAnswerData.videoUrl;
                // The handler is added for each question and removed in OnPrepared, so it runs
                // once per prepare.
                videoPlayer.prepareCompleted += OnPrepared;
                videoPlayer.Prepare();
            });
            tipsObject.transform.DOLocalMove(tipsEndPosition, time);
        }
        else
        {
            videoObject.transform.DOLocalMove(videoStartPosition, time).OnComplete(() =>
            {
                AudioManager.Instance.PlayAudio(_currentAnswerData.smAudioData.audioSource);
            });
            tipsObject.transform.DOLocalMove(tipsStartPosition, time);
        }
    }

    private void OnPrepared(VideoPlayer videoPlayer)
    {
        Debug.Log("video prepare completed!!");
        prepareObj.SetActive(false);
        videoPlayer.prepareCompleted -= OnPrepared;
        videoPlayer.frame = 1;
        rawImage.texture = videoPlayer.texture;
        videoPlayer.Play();
        // The question audio starts together with the video.
        AudioManager.Instance.PlayAudio(_currentAnswerData.audioData.audioSource);
        _isPlayingVideo = true;
    }

    private IEnumerator delayShowNextQuestion()
    {
        yield return new WaitForSeconds(1.5f);
        Play();
    }

    private IEnumerator delayShowWinPage()
    {
        yield return new WaitForSeconds(3f);
        PopupLiteracyContentWin win = UIManager.Instance.ShowPopupUI(PopupUI.PopupLiteracyContentWin).GetComponent<PopupLiteracyContentWin>();
        win.InitData(_data);
        // A round with no points opens only the win popup.
        if (_totalPoint > 0)
        {
            UsersManager.Instance.AddPoint(_totalPoint, _data.id);
            UIManager.Instance.ShowPopupUI(PopupUI.PopupPointUI).GetComponent<PopupPointUI>().InitGetPoint(_totalPoint);
        }
    }

    private IEnumerator delayVideoPlayEnd()
    {
        // The last frame stays visible for 3 s before the panel slides out.
        yield return new WaitForSeconds(3f);
        ShowVideoTips(false);
    }

    private void SetVideoBlackTexture()
    {
        // The black texture is built once, with every pixel set and Apply uploading them, then
        // reused on later calls.
        if (blackTexture == null)
        {
            int width = 1248;
            int height = 794;
            blackTexture = new Texture2D(width, height);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    blackTexture.SetPixel(x, y, Color.black);
                }
            }
            blackTexture.Apply();
        }
        rawImage.texture = blackTexture;
    }

    private void OnBtnBackClick()
    {
        UIManager.Instance.ShowUI(UIMenu.InterestingLiteracyUI);
    }
}
