/*
 * Lists the user's purchased orders as text rows cloned from a hidden template, with one row per
 * order in UsersManager's list. Each enable clears the earlier rows, rebuilds them and sizes the
 * scroll content to fit. The close button asks UIManager to close the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// 微信支付已购买列表
/// </summary>
public class PopupOrderListUI : MonoBehaviour
{
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private GameObject content;
    //item.
    [SerializeField]
    private GameObject itemOrderInfoGO;

    private List<Text> _textList;


    void Awake()
    {
        _textList = new List<Text>();

        itemOrderInfoGO.SetActive(false);

        btnClose.onClick.AddListener(OnBtnCloseClick);
    }

    void OnEnable()
    {
        InitData();
    }

    void Update()
    {

    }

    public void InitData(List<OrderVO> orderList = null)
    {
        ClearItemList();
        // Any argument passed in is replaced here, so the rows always come from UsersManager's
        // order list.
        orderList = UsersManager.Instance.orderList;

        int len = orderList.Count;
        for (int i = 0; i < len; i++)
        {
            //创建item
            GameObject itemInfo = Instantiate<GameObject>(itemOrderInfoGO,itemOrderInfoGO.transform.parent);

            string str = string.Empty;
            OrderVO orderVo = orderList[i];
            // VIP recharge orders show VIP info and every other type shows the product name, each
            // followed by price and creation time.
            if (orderVo.type == (int)OrderType.VIPRECHARGE)
            {
                str = orderVo.GetVIPInfo() + ",  价格 : " + orderVo.GetRealPrice() + "元,  购买时间 : " + orderVo.GetTimeCreateString();
            }
            else
            {
                str = "产品名称 : " + orderVo.GetProductName() + ",  价格 :" + orderVo.GetRealPrice() + "元,  购买时间 : " + orderVo.GetTimeCreateString();
            }

            itemInfo.transform.Find("Text").GetComponent<Text>().text = str;
           
            itemInfo.SetActive(true);
        }

        // Height is 100 per row: five orders give a 1400 by 500 content area.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(1400, 100 * len);
    }

    private void ClearItemList()
    {

        // Skips the first child, which must be the template, and destroys the rest; Unity defers
        // Destroy to the end of the frame, so child indices do not shift during the loop.
        int len = itemOrderInfoGO.transform.parent.childCount;

        for (int i = 0; i < len; i++)
        {
            if (i == 0)
                continue;

            Transform child = itemOrderInfoGO.transform.parent.GetChild(i);
            if (child != null)
            {
                Destroy(child.gameObject);
            }
        }

    }

    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupOrderListUI);
    }

}
