using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 历史记录界面
/// </summary>
public class HistoryUI : MonoBehaviour
{
    [SerializeField]
    private Button btnBack;
    [SerializeField]
    private Button btnDeleteAll;
    [SerializeField]
    private Button btnLeft;
    [SerializeField]
    private Button btnRight;
    [SerializeField]
    private HistoryItem[] historyItemList;
    private const int ITEM_COUNT = 8;

    private List<HistoryVO> _historyList;
    private int _page;

    void Awake()
    {
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnDeleteAll.onClick.AddListener(OnBtnDeleteAllClick);
        btnLeft.onClick.AddListener(OnBtnLeftClick);
        btnRight.onClick.AddListener(OnBtnRightClick);
    }

    // The list is read each time the screen is shown, from its first page.
    void OnEnable()
    {
        _page = 0;
        InitData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData()
    {
        _historyList = UsersManager.Instance.historyList;
        // A page shows ITEM_COUNT (8) rows, so historyItemList needs at least 8 entries. Rows
        // past the history count are hidden; a page emptied by deletes falls back to the last one.
        _page = Math.Min(_page, (_historyList.Count - 1) / ITEM_COUNT);
        for (int i = 0; i < ITEM_COUNT; i++)
        {
            int index = _page * ITEM_COUNT + i;
            if (index < _historyList.Count)
            {
                historyItemList[i].InitData(_historyList[index], InitData);
            }
            historyItemList[i].gameObject.SetActive(index < _historyList.Count);
        }
    }

    private void OnBtnBackClick()
    {
        UIManager.Instance.ShowUI(UIMenu.SettingUI);
    }

    private void OnBtnDeleteAllClick()
    {
        UsersManager.Instance.ClearAllHistory();
        InitData();
    }

    private void OnBtnLeftClick()
    {
        if (_page > 0)
        {
            _page--;
            InitData();
        }
    }

    private void OnBtnRightClick()
    {
        if ((_page + 1) * ITEM_COUNT < _historyList.Count)
        {
            _page++;
            InitData();
        }
    }

}
