/*
 * Rebuilds the content list each time the screen is enabled. Old item objects are destroyed, a
 * header object is made once and kept, and one item per GlobalConfig entry is created under
 * container. Each item gets a purchase callback that closes the buy popup and calls
 * OnBuyItemSuccessCallBack on every item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 有趣识字UI界面
/// </summary>
public class InterestingLiteracyUI : MonoBehaviour
{
    [SerializeField]
    private GameObject firstItemRes;
    [SerializeField]
    private GameObject itemRes;
    [SerializeField]
    private Transform container;
    [SerializeField]
    private Button btnBack;
    [SerializeField]
    private Button btnSetting;
    private GameObject _firstItem;

    private List<InterestingLiteracyItem> _itemList = new List<InterestingLiteracyItem>();

    void Awake()
    {
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnSetting.onClick.AddListener(OnBtnSettingClick);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnDestroy()
    {

    }

    void OnEnable()
    {
        InitData();
    }


    public void InitData()
    {
        // Old items are removed before the null check, so a missing list leaves the container with
        // only the header, if one exists.
        ClearItemList();
        List<InterestingLiteracyData> itemDataList = GlobalConfig.Instance.interestingLiteracyDataList;
        if (itemDataList == null)
            return;
        // The header is not in _itemList, so ClearItemList never destroys it and it is created
        // only once.
        if (_firstItem == null)
        {
            _firstItem = Instantiate(firstItemRes, container);
        }
        for (int i = 0; i < itemDataList.Count; i++)
        {
            GameObject go = Instantiate(itemRes, container);
            InterestingLiteracyItem item = go.GetComponent<InterestingLiteracyItem>();
            item.Init(itemDataList[i], OnBuyInterestingLiteracyItemSuccess);
            _itemList.Add(item);
        }
    }

    private void ClearItemList()
    {
        for (int i = 0; i < _itemList.Count; i++)
        {
            // Destroy takes effect at the end of the frame, but the list is cleared right away, so
            // new items are never mixed with old ones.
            Destroy(_itemList[i].gameObject);
        }
        _itemList.Clear();
    }

    private void OnBuyInterestingLiteracyItemSuccess()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupBuyItem, false);
        // Every item is notified, not only the one that was bought.
        for (int i = 0; i < _itemList.Count; i++)
        {
            _itemList[i].OnBuyItemSuccessCallBack();
        }
    }

    private void OnBtnBackClick()
    {
        UIManager.Instance.ShowUI(UIMenu.MainUI);
    }

    /// <summary>
    /// 设置按钮
    /// </summary>
    private void OnBtnSettingClick()
    {
        // The static flag is set before the popup is shown.
        PopupParentalVerification.needShowSettingUI = true;
        UIManager.Instance.ShowPopupUI(PopupUI.PopupParentalVerification);
    }
}
