/*
 * Shows one history entry as its name, its description and a downloaded icon. Delete removes the
 * entry from UsersManager's history list, then calls the callback given in InitData so the owning
 * screen can redraw.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 历史记录项
/// </summary>
public class HistoryItem : MonoBehaviour
{
    [SerializeField]
    private Button btnDelete;
    [SerializeField]
    private Text txtDesc;
    [SerializeField]
    private Image itemIcon;

    private HistoryVO _data;
    private System.Action _deleteCallBack;


    void Awake()
    {
        btnDelete.onClick.AddListener(OnBtnDeleteClick);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData(HistoryVO data, System.Action deleteCallBack)
    {
        _data = data;
        _deleteCallBack = deleteCallBack;
        txtDesc.text = data.historyName + "  " + data.historyDesc;
        // The icon is the picture already downloaded for its url, if any.
        itemIcon.sprite = null;
        // Every downloaded list is searched. If several hold a match, the last one found wins; if
        // none has a loaded picture, the sprite stays null.
        foreach (List<ResourceData> list in ResourceManager.Instance.downLoadedContentDataList.Values)
        {
            ResourceData icon = list.Find(res => res.url == data.historyIcon && res.picture != null);
            if (icon != null)
            {
                itemIcon.sprite = icon.picture;
            }
        }
    }


    private void OnBtnDeleteClick()
    {
        // List.Remove removes the first equal entry and does nothing when there is no match. The
        // callback runs in either case.
        UsersManager.Instance.historyList.Remove(_data);
        _deleteCallBack();
    }
}
