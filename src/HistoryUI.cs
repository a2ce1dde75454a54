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

    void Awake()
    {
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnDeleteAll.onClick.AddListener(OnBtnDeleteAllClick);
        btnLeft.onClick.AddListener(OnBtnLeftClick);
        btnRight.onClick.AddListener(OnBtnRightClick);
    }

    // Use this for initialization
    void Start()
    {
        // Data is loaded once in Start, not each time the screen is re-enabled.
        InitData();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData()
    {
        _historyList = UsersManager.Instance.historyList;
        // At most ITEM_COUNT (8) rows are shown, so historyItemList needs at least 8 entries. Rows
        // past the history count are hidden.
        for (int i = 0; i < ITEM_COUNT; i++)
        {
            if (i < _historyList.Count)
            {

            }
            historyItemList[i].gameObject.SetActive(i < _historyList.Count);
        }
    }

    private void OnBtnBackClick()
    {
        UIManager.Instance.ShowUI(UIMenu.SettingUI);
    }

    private void OnBtnDeleteAllClick()
    {
        // This clears the stored history. The rows on screen are not refreshed here.
        UsersManager.Instance.ClearAllHistory();
    }

    private void OnBtnLeftClick()
    {

    }

    private void OnBtnRightClick()
    {

    }

}
