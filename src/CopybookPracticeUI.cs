/*
 * Pages the practice list in groups of 24 fixed cells. Each time the screen is enabled, it goes
 * back to page 1 and reads the list from GlobalConfig. Items that are bought or free are moved
 * ahead of the rest, then the cells for the current page are filled. A cell click turns the cell's
 * name into an index on the page and checks the purchase through UsersManager. On success it opens
 * the practice popup, passing a callback that redraws only the clicked cell when writing ends.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 描红UI界面
/// </summary>
public class CopybookPracticeUI : MonoBehaviour
{
    [SerializeField]
    private Button btnBack;
    [SerializeField]
    private Button btnReset;
    [SerializeField]
    private Button btnHelp;
    [SerializeField]
    private Button btnLeft;
    [SerializeField]
    private Button btnRight;
    [SerializeField]
    private Transform container;
    [SerializeField]
    private Text txtPage;
    [SerializeField]
    private CopybookPracticeItem[] itemList;

    /// <summary>
    /// itemList needs at least this many entries, and container needs children named Item0 to
    /// Item23.
    /// </summary>
    private int maxWordCount = 24;      //每页最大数量
    private List<CopybookPracticeData> _totalItemDataList;
    private List<CopybookPracticeData> _currentItemDataList;
    private int _currentPage;
    private CopybookPracticeData _clickData;
    private int _clickIndex;

    void Awake()
    {
        _currentItemDataList = new List<CopybookPracticeData>();
        for (int i = 0; i < maxWordCount; i++)
        {
            GameObject itemObj = container.Find("Item" + i).gameObject;
            if (itemObj)
            {
                Button btnWord = itemObj.GetComponent<Button>();
                btnWord.onClick.AddListener(() => { OnBtnWordClick(itemObj); });
            }
        }

        btnBack.onClick.AddListener(OnBtnBackClick);
        btnReset.onClick.AddListener(OnBtnResetClick);
        btnHelp.onClick.AddListener(OnBtnHelpClick);
        btnHelp.gameObject.SetActive(false);
        btnLeft.onClick.AddListener(OnBtnLeftClick);
        btnRight.onClick.AddListener(OnBtnRightClick);
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        _currentPage = 1;
        _clickIndex = 0;
        InitData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData()
    {
        _totalItemDataList = GlobalConfig.Instance.copybookPracticeDataList;
        // With no configured list, the cells keep whatever they showed before.
        if (_totalItemDataList == null)
            return;
        CalculateSort();
        SetItemData();
    }

    private void CalculateSort()
    {
        for (int i = 0; i < _totalItemDataList.Count; i++)
        {
            ItemAdsData itemAds = GlobalConfig.Instance.GetItemAdsData(_totalItemDataList[i].name);
            if (itemAds != null)
            {
                // Items that are bought or cost 0 get sortNumber 0, and everything else gets 1.
                // Items with no ads entry also count as locked.
                if (itemAds.hasBuy || itemAds.cost == 0)
                {
                    _totalItemDataList[i].sortNumber = 0;
                }
                else
                {
                    _totalItemDataList[i].sortNumber = 1;
                }
            }
            else
            {
                _totalItemDataList[i].sortNumber = 1;
            }
        }
        // List.Sort is not stable, so the order inside each group is not guaranteed to be kept.
        _totalItemDataList.Sort((x, y) => x.sortNumber.CompareTo(y.sortNumber));
    }

    private void SetItemData()
    {
        GetCurrentItemList();
        for (int i = 0; i < maxWordCount; i++)
        {
            if (i < _currentItemDataList.Count)
            {
                itemList[i].Init(_currentItemDataList[i]);
            }
            // Cells past the page's item count are hidden, not cleared.
            itemList[i].gameObject.SetActive(i < _currentItemDataList.Count);
        }
        // For example, 30 items gives 30/24 = 1.25, which rounds up to 2 pages, shown as "1/2".
        txtPage.text = _currentPage + "/" + Mathf.Ceil(_totalItemDataList.Count / (float)maxWordCount);
    }

    private void GetCurrentItemList()
    {
        _currentItemDataList.Clear();
        // Page 2 covers indexes 24 to 47. Indexes past the list's end are skipped, so the last
        // page can be short.
        int start = (_currentPage - 1) * maxWordCount;
        int end = _currentPage * maxWordCount;
        for (int i = start; i < end; i++)
        {
            if (i < _totalItemDataList.Count)
            {
                _currentItemDataList.Add(_totalItemDataList[i]);
            }
        }
    }

    private void OnBtnBackClick()
    {
        UIManager.Instance.ShowUI(UIMenu.PictureLiteracyUI);
    }

    private void OnBtnResetClick()
    {

    }

    private void OnBtnHelpClick()
    {

    }

    private void OnBtnLeftClick()
    {
        --_currentPage;
        if (_currentPage <= 1)
            _currentPage = 1;
        SetItemData();
    }

    private void OnBtnRightClick()
    {
        ++_currentPage;
        // For example, with 30 items maxPage is 2, so pressing right on page 2 stays on page 2.
        int maxPage = (int)Mathf.Ceil(_totalItemDataList.Count / (float)maxWordCount);
        if (_currentPage >= maxPage)
            _currentPage = maxPage;
        SetItemData();
    }

    private void OnBtnWordClick(GameObject go)
    {
        // Splitting "Item7" on the letters I, t, e and m gives five parts, and the last part is
        // "7". So parts[4] is the index within the page, even for two digits such as "Item12".
        string[] parts = go.name.Split(new char[4] { 'I', 't', 'e', 'm' });
        _clickIndex = int.Parse(parts[4]);
        // The index is a position on the current page, so it reads _currentItemDataList, not the
        // total list.
        _clickData = _currentItemDataList[_clickIndex];
        //判断是否已经购买
        ItemAdsData itemAds = GlobalConfig.Instance.GetItemAdsData(_clickData.name);
        if (itemAds != null)
        {
            // When this returns true, the popup opens at once. The same method is also handed over
            // as the success callback.
            if (UsersManager.Instance.CheckHasBuyItem(itemAds, OnBuyCopybookPracticeDataSuccess))
            {
                OnBuyCopybookPracticeDataSuccess();
            }
        }
        else
        {
            // An item with no ads entry only logs a message, and no popup opens.
            DebugUI.instance.LogMessage("config.json里看图识字中缺少该字的配置，请检查JSON");
        }
    }

    private void OnBuyCopybookPracticeDataSuccess()
    {
        GameObject ui = UIManager.Instance.ShowPopupUI(PopupUI.PopupCopybookPractice);
        ui.GetComponent<PopupCopybookPractice>().InitData(_clickData, GlobalConfig.Instance.GetWordData(_clickData.name), WriteFinishUpdateWordPicture);
    }

    private void WriteFinishUpdateWordPicture()
    {
        // Only the clicked cell re-inits, which reloads its picture from disk.
        itemList[_clickIndex].Init(_clickData);
    }

}
