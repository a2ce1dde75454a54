/*
 * Win popup shown after a literacy lesson. InitData stores the finished lesson and plays a win
 * sound, and each button closes the popup before routing. Replay reloads the same lesson through
 * the loading popup, and practice opens the copybook screen. Continue loads the next entry, or
 * shows InterestingLiteracyUI when there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupLiteracyContentWin : MonoBehaviour
{
    [SerializeField]
    private Button btnReplay;
    [SerializeField]
    private Button btnPractice;
    [SerializeField]
    private Button btnContinue;

    private LiteracyContentData _currentData;

    private void Awake()
    {
        btnReplay.onClick.AddListener(OnBtnReplayClick);
        btnPractice.onClick.AddListener(OnBtnPracticeClick);
        btnContinue.onClick.AddListener(OnBtnContinueClick);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Must run before any button is used, since replay and continue read _currentData.
    /// </summary>
    public void InitData(LiteracyContentData data)
    {
        _currentData = data;
        AudioManager.Instance.PlayAudio(Audio.Win);
    }

    private void Close()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupLiteracyContentWin);
    }

    private void OnBtnReplayClick()
    {
        Close();
        GameObject go = UIManager.Instance.ShowPopupUI(PopupUI.PopupLoadingAsset);
        go.GetComponent<PopupLoadingAsset>().StartLoading(_currentData);
    }

    private void OnBtnPracticeClick()
    {
        Close();
        UIManager.Instance.ShowUI(UIMenu.CopybookPracticeUI);
    }

    private void OnBtnContinueClick()
    {
        Close();
        // A null result sends the user to the InterestingLiteracyUI screen instead.
        LiteracyContentData nextData = GlobalConfig.Instance.GetNextLiteracyContentData(_currentData.id);
        if (nextData != null)
        {
            GameObject go = UIManager.Instance.ShowPopupUI(PopupUI.PopupLoadingAsset);
            go.GetComponent<PopupLoadingAsset>().StartLoading(nextData);
        }
        else
        {
            UIManager.Instance.ShowUI(UIMenu.InterestingLiteracyUI);
        }
    }
}
