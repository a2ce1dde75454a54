/*
 * Watch-animation list screen. Each time it is enabled it destroys the tiles it built before, then
 * creates one copy of itemRes under container for each entry in GlobalConfig's
 * watchAnimationDataList. The new tiles are kept in _itemList for the next rebuild. Back returns
 * to MainUI, and settings sets PopupParentalVerification.needShowSettingUI before opening that
 * popup.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WatchAnimationUI : MonoBehaviour
{
    [SerializeField]
    private Button btnBack;
    [SerializeField]
    private Button btnSetting;

    [SerializeField]
    private Transform container;
    [SerializeField]
    private GameObject itemRes;

    private List<WatchAnimationItem> _itemList;

    private void Awake ()
    {
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnSetting.onClick.AddListener(OnBtnSettingClick);

        // Awake runs before the first OnEnable, so ClearItemList never meets a null list.
        _itemList = new List<WatchAnimationItem>();
    }

    // Use this for initialization
    void Start ()
    {
    }

    private void OnEnable()
    {
        InitData();
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public void InitData()
    {
        ClearItemList();
        List<WatchAnimationData> watchAnimationDataList = GlobalConfig.Instance.watchAnimationDataList;
        // A null list leaves the screen empty, because the old tiles were already cleared.
        if (watchAnimationDataList == null)
        {
            return;
        }

        for (int i = 0; i < watchAnimationDataList.Count; i++)
        {
            GameObject itemObj = GameObject.Instantiate(itemRes, container);
            WatchAnimationItem item = itemObj.GetComponent<WatchAnimationItem>();
            item.Init(watchAnimationDataList[i]);
            _itemList.Add(item);
        }
    }

    private void ClearItemList()
    {
        for (int i = 0; i < _itemList.Count; i++)
        {
            GameObject.Destroy(_itemList[i].gameObject);
        }
        // Destroy finishes later in the frame, but the list is emptied at once, so the rebuild
        // starts from zero entries.
        _itemList.Clear();
    }

    private void OnBtnBackClick()
    {
        UIManager.Instance.ShowUI(UIMenu.MainUI);
    }

    private void OnBtnSettingClick()
    {
        PopupParentalVerification.needShowSettingUI = true;
        UIManager.Instance.ShowPopupUI(PopupUI.PopupParentalVerification);
    }
}
