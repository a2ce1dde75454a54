/*
 * Plays a list of word videos one at a time, with left and right buttons that step through the
 * list and are disabled at each end. InitData must be called with a non-empty list before the
 * arrow buttons are used. Closing sends ContinuePlayVideo.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Video;

public class PopupWordAds : MonoBehaviour
{
    [SerializeField]
    private Button btnXPC;
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnLeft;
    [SerializeField]
    private Button btnRight;

    [SerializeField]
    private VideoPlayer wordVideoPlayer;

    private List<WordData> _wordDataList;
    private int _currentIndex;


    void Awake()
    {

        btnXPC.onClick.AddListener(OnBtnXPCClick);
        btnClose.onClick.AddListener(OnBtnCloseClick);
        btnLeft.onClick.AddListener(OnBtnLeftClick);
        btnRight.onClick.AddListener(OnBtnRightClick);

    }

    void Start()
    {

    }

    void Update()
    {

    }

    public void InitData(List<WordData> list)
    {
        _wordDataList = list;

        
        _currentIndex = 0;
        PlayVideoURL(_wordDataList[_currentIndex].wordUrl);


        btnLeft.interactable = false;
        // Right is usable only when there is a second entry; left starts disabled at index 0.
        btnRight.interactable = _wordDataList.Count > 1;

    }



    private void OnBtnXPCClick()
    {
 
    }

    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupWordAds);
        EventManager.SendEvent(EventSignal.ContinuePlayVideo);
    }

    private void OnBtnLeftClick()
    {
        // Decrements first; if that goes below 0, the index is set back to 0 and nothing plays.
        _currentIndex--;
        if (_currentIndex >= 0)
        {
            btnRight.interactable = true;
            PlayVideoURL(_wordDataList[_currentIndex].wordUrl);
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

    }

    private void OnBtnRightClick()
    {
        // There is no upper bound check here: the index stays in range only because this button is
        // disabled once the last entry plays.
        _currentIndex++;


        btnLeft.interactable = true;
        PlayVideoURL(_wordDataList[_currentIndex].wordUrl);

        if (_currentIndex == _wordDataList.Count - 1)
        {
            btnRight.interactable = false;
            _currentIndex = _wordDataList.Count - 1;
        }

    }

    private void PlayVideoURL(string videoUrl)
    {
        wordVideoPlayer.Stop();
        // The player is stopped first, so an empty URL leaves it stopped rather than replaying the
        // old clip.
        if (videoUrl != string.Empty)
        {
            wordVideoPlayer.url = videoUrl;
            wordVideoPlayer.Play();
        }
    }




}
