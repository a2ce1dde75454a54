/*
 * Copybook writing practice. InitData loads the template picture and a stroke video, and the video
 * is shown while it prepares and plays. When playback reaches its last frame, the video is hidden,
 * the template appears and writing is enabled through DrawLine. Four pen buttons pick the stroke
 * colour, and the eraser button removes the previous line. OK appears once something is written;
 * it captures the screen area of the template to a picture file, plays a praise animation and a
 * random praise clip, awards points and closes. Update polls the video frame and the drawing state
 * every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class PopupCopybookPractice : MonoBehaviour
{
    [SerializeField]
    private Button btnBack;

    [SerializeField]
    private Button btnClose;

    [SerializeField]
    private Button btnHelp;

    [SerializeField]
    private Button btnOk;

    [SerializeField]
    private Button btnXPC;

    /// <summary>
    /// Pen colours, indexed by the number in each pen's name; index 0 is the default set in
    /// InitData, so the four pens need at least four entries.
    /// </summary>
    [SerializeField]
    private Color[] colorList;

    [SerializeField]
    private Image baseWordPicture;

    [SerializeField]
    private DrawLine _drawLine;

    [SerializeField]
    private GameObject videoObject;

    [SerializeField]
    private VideoPlayer wordVideoPlayer;

    [SerializeField]
    private GameObject prepareObj;

    [SerializeField]
    private PictureSequence correctPicSequence;

    /// <summary>
    /// Screen-space capture area, computed by SaveWriteWordToTexture and read by UploadPNG at the
    /// next end of frame.
    /// </summary>
    private Rect m_TargetRect;
    private bool _isPlayingVideo;
    /// <summary>
    /// Guards OnBtnOKClick so a second tap cannot start another capture or a second point award.
    /// </summary>
    private bool _isOKClicked;
    private List<GameObject> _penList = new List<GameObject>();
    private List<Vector3> _penPositionList = new List<Vector3>();
    private CopybookPracticeData _copyBookPracticeData;
    private WordData _wordData;
    private System.Action _writeFinishCallBack;

    private void Awake()
    {
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnClose.onClick.AddListener(OnBtnBackClick);
        btnHelp.onClick.AddListener(OnBtnHelpClick);
        btnHelp.gameObject.SetActive(false);

        btnXPC.onClick.AddListener(OnBtnXPCClick);
        btnOk.onClick.AddListener(OnBtnOKClick);
        correctPicSequence.gameObject.SetActive(false);

        // Expects children Pens/Pen_0 to Pens/Pen_3; their start positions are recorded so
        // ResetPenPosition can put them back.
        for (int i = 0; i < 4; i++)
        {
            GameObject penObj = transform.Find("Pens").Find("Pen_" + i).gameObject;
            Button btnPen = penObj.GetComponent<Button>();
            // penObj is declared inside the loop, so each listener captures its own pen.
            btnPen.onClick.AddListener(delegate
            {
                onBtnPenClick(penObj);
            });

            _penList.Add(penObj);
            _penPositionList.Add(penObj.transform.localPosition);
        }

        _isPlayingVideo = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        if (_isPlayingVideo && wordVideoPlayer.frameCount > 0)
        {
            long curFrame = wordVideoPlayer.frame;
            long frameCount = (long)wordVideoPlayer.frameCount;
            // Playback counts as finished at the last frame index; for example, with 120 frames it
            // ends at frame 119.
            if (curFrame >= frameCount - 1)
            {
                _isPlayingVideo = false;
                videoObject.SetActive(false);
                baseWordPicture.gameObject.SetActive(true);
                _drawLine.SetCanWrite(true);
            }
        }

        // The OK button is shown only here and hidden in InitData, so once writing begins it stays
        // visible for that session.
        if (!_isPlayingVideo)
        {
            if (_drawLine.HasWriteSomething())
            {
                btnOk.gameObject.SetActive(true);
            }
        }
    }

    private void OnDisable()
    {
        _isPlayingVideo = false;
        // Rewinds and stops playback so a later open does not resume where this one stopped.
        wordVideoPlayer.time = 0;
        wordVideoPlayer.Pause();
        wordVideoPlayer.Stop();
        baseWordPicture.sprite = null;
    }

    public void InitData(CopybookPracticeData data,WordData wordData, System.Action writeFinishCallBack = null)
    {
        _copyBookPracticeData = data;
        _wordData = wordData;
        _writeFinishCallBack = writeFinishCallBack;
        _drawLine.SetCanWrite(false);
        _drawLine.SetColor(colorList[0]);
        btnOk.gameObject.SetActive(false);
        _isOKClicked = false;

        // When the picture is not downloaded yet, the callback assigns it once the download
        // finishes; until then the image keeps the null sprite set by OnDisable.
        if (_copyBookPracticeData.baseLanPictureData.downloaded)
        {
            baseWordPicture.sprite = _copyBookPracticeData.baseLanPictureData.picture;
        }
        else
        {
            ResourceManager.Instance.StartDownLoadCopybookPractice(data.baseLanPictureData, PictureDownLoadedCallBack);
        }

        AudioSource audioSource = wordVideoPlayer.GetTargetAudioSource(0);
        if (audioSource != null)
        {
            audioSource.Stop();
        }
        wordVideoPlayer.Stop();
        wordVideoPlayer.url = data.videoUrl;
        // Subscribed here and removed inside OnPrepared after it fires.
        wordVideoPlayer.prepareCompleted += this.OnPrepared;
        wordVideoPlayer.Prepare();
        videoObject.SetActive(true);
        baseWordPicture.gameObject.SetActive(false);
        prepareObj.SetActive(true);

        ResetPenPosition();
        // The selected pen is marked by shifting it 100 units left of its rest position; pen 0
        // starts selected to match colorList[0].
        Vector3 penNewPos = new Vector3(_penList[0].transform.localPosition.x - 100f, _penList[0].transform.localPosition.y, _penList[0].transform.localPosition.z);
        _penList[0].transform.localPosition = penNewPos;
    }

    private void OnPrepared(VideoPlayer videoPlayer)
    {
        Debug.Log("video prepare completed!!");
        prepareObj.SetActive(false);
        videoPlayer.prepareCompleted -= this.OnPrepared;
        // _isPlayingVideo becomes true only after Play, so Update does not check the end frame
        // while the video is still preparing.
        videoPlayer.frame = 1;
        wordVideoPlayer.Play();
        _isPlayingVideo = true;
    }

    private void PictureDownLoadedCallBack()
    {
        baseWordPicture.sprite = _copyBookPracticeData.baseLanPictureData.picture;
    }

    /// <summary>
    /// Sends ContinuePlayVideo after closing; the drawing is cleared without being saved.
    /// </summary>
    private void OnBtnBackClick()
    {
        _drawLine.ClearLine();
        UIManager.Instance.ClosePopupUI(PopupUI.PopupCopybookPractice);
        EventManager.SendEvent(EventSignal.ContinuePlayVideo);
    }

    private void OnBtnHelpClick()
    {

    }

    private void OnBtnOKClick()
    {
        if (_isOKClicked)
        {
            return;
        }
        _isOKClicked = true;
        SaveWriteWordToTexture(baseWordPicture.gameObject.GetComponent<RectTransform>());
        correctPicSequence.gameObject.SetActive(true);
        correctPicSequence.StartPlayAnimation();

        Audio[] audioArr = new Audio[]
        {
            Audio.Yougood1,
            Audio.Yougood2,
            Audio.Clever
        };
        // OnPlayAudioEndEvent runs when the chosen clip ends and finishes the session.
        AudioManager.Instance.PlayRandomAudio(audioArr, false, OnPlayAudioEndEvent);
    }

    private void OnPlayAudioEndEvent()
    {
        correctPicSequence.gameObject.SetActive(false);
        _drawLine.ClearLine();

        // Points come from the word data and are recorded against the copybook id; with no word
        // data or zero points, the popup just closes.
        if (_wordData != null && _wordData.jifen > 0)
        {
            UsersManager.Instance.AddPoint(_wordData.jifen, _copyBookPracticeData.id.ToString());
            GameObject jiFenUI = UIManager.Instance.ShowPopupUI(PopupUI.PopupPointUI);
            jiFenUI.GetComponent<PopupPointUI>().InitGetPoint(_wordData.jifen);
        }

        UIManager.Instance.ClosePopupUI(PopupUI.PopupCopybookPractice);
    }

    private void OnBtnXPCClick()
    {
        _drawLine.ClearPrevLine();
    }

    private void onBtnPenClick(GameObject pen)
    {
        //恢复为原来位置
        ResetPenPosition();

        // Relies on names of the form Pen_<index>; for example, Pen_2 splits into "Pen" and "2",
        // which selects colorList[2] and shifts the third pen.
        string[] arr = pen.name.Split('_');
        int index = int.Parse(arr[1]);
        _drawLine.SetColor(this.colorList[index]);
        Vector3 penNewPos = new Vector3(_penList[index].transform.localPosition.x - 100f, _penList[index].transform.localPosition.y, _penList[index].transform.localPosition.z);
        _penList[index].transform.localPosition = penNewPos;
    }

    private void ResetPenPosition()
    {
        for (int i = 0; i < _penPositionList.Count; i++)
        {
            _penList[i].transform.localPosition = _penPositionList[i];
        }
    }

    /// <summary>
    /// Converts the rect's pivot position to screen pixels, then subtracts the pivot fraction of
    /// its scaled size to get the bottom-left corner. The scale is based on width only. For
    /// example, a reference width of 1080 on a 2160-pixel screen gives a scale of 2, so a 400×400
    /// rect with pivot (0.5,0.5) at screen (1080,900) yields an area at (680,500) sized 800×800.
    /// </summary>
    public void SaveWriteWordToTexture(RectTransform rect)
    {
        //获取UI组件大小位置
        Vector3 tWorldPos = RectTransformUtility.WorldToScreenPoint(Camera.main, rect.gameObject.transform.position);

        CanvasScaler cs = AppMain.AppCanvas.GetComponent<CanvasScaler>();
        //获取父物体缩放倍数
        float scaleFactor = Screen.width / cs.referenceResolution.x;
        //截取区域
        float areaX = tWorldPos.x - rect.sizeDelta.x * rect.pivot.x * scaleFactor;
        float areaY = tWorldPos.y - rect.sizeDelta.y * rect.pivot.y * scaleFactor;

        m_TargetRect = new Rect(areaX, areaY, rect.sizeDelta.x * scaleFactor, rect.sizeDelta.y * scaleFactor);

        StartCoroutine(UploadPNG());
    }

    IEnumerator UploadPNG()
    {
        // Waiting for the end of the frame lets ReadPixels read the fully rendered screen; the
        // praise animation is hidden around the read so it is not captured.
        yield return new WaitForEndOfFrame();

        correctPicSequence.gameObject.SetActive(false);
        // The area's coordinates and size are truncated to whole pixels, and RGB24 stores no
        // alpha.
        Texture2D tex = new Texture2D((int)m_TargetRect.width, (int)m_TargetRect.height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect((int)m_TargetRect.x, (int)m_TargetRect.y, (int)m_TargetRect.width, (int)m_TargetRect.height), 0, 0);
        tex.Apply();
        correctPicSequence.gameObject.SetActive(true);

        // The path depends only on the copybook id.
        string path = ConstValue.GetPicturePathById(_copyBookPracticeData.id);
        Utils.SavePictureToPath(tex, path);

        // The callback from InitData runs after saving, separately from the audio-driven close in
        // OnPlayAudioEndEvent.
        if (_writeFinishCallBack != null)
        {
            _writeFinishCallBack();
        }
    }
}
