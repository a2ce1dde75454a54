/*
 * One content entry in a grid. Init shows its icon and name, plus a lock when the item costs more
 * than 0 and is not bought. A click asks UsersManager whether the item is owned. When it is, a
 * loading popup starts on the LiteracyContentData found by the item's id as a string. The purchase
 * callback is stored and passed along, and OnBuyItemSuccessCallBack hides the lock.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 有趣识字项
/// </summary>
public class InterestingLiteracyItem : MonoBehaviour
{
    [SerializeField]
    private Image itemIcon;
    [SerializeField]
    private GameObject lockedIcon;
    [SerializeField]
    private Text itemName;

    private InterestingLiteracyData _itemData;
    private Button btnItem;
    /// <summary>
    /// 购买成功回调
    /// </summary>
    private System.Action _buySuccessCallBack;

    void Awake()
    {
        btnItem = GetComponent<Button>();
        btnItem.onClick.AddListener(OnBtnItemClick);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(InterestingLiteracyData data, System.Action callBack)
    {
        _itemData = data;
        _buySuccessCallBack = callBack;
        itemIcon.sprite = data.iconResourceData.picture;
        itemName.text = data.name;
        // The lock is reset first, so a free item is never locked even if hasBuy is false.
        lockedIcon.SetActive(false);
        if (data.cost > 0 && data.hasBuy == false)
        {
            lockedIcon.SetActive(true);
        }
    }


    private void OnBtnItemClick()
    {
        // The stored callback goes to the purchase check. The content load only starts when the
        // check returns true.
        if (UsersManager.Instance.CheckHasBuyItem(_itemData, _buySuccessCallBack))
        {
            GameObject loadAsset = UIManager.Instance.ShowPopupUI(PopupUI.PopupLoadingAsset);
            LiteracyContentData literacyContent = GlobalConfig.Instance.GetLiteracyContentData(_itemData.id.ToString());
            // Loading starts at index 0, with no completion callback.
            loadAsset.GetComponent<PopupLoadingAsset>().StartLoading(literacyContent, 0, null);
        }
    }

    public void OnBuyItemSuccessCallBack()
    {
        lockedIcon.gameObject.SetActive(false);
    }

}
