/*
 * Shows the user's point total and a row of stars, polling UsersManager every frame and refreshing
 * the text when the total changes. The exchange button is hidden in Awake; whenever it is shown,
 * it is interactable only at or above the exchange threshold, and a click on it swaps this popup
 * for the address form.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPointUI : MonoBehaviour
{
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Button btnExchange;

    [SerializeField]
    private Text txtPoint;
    [SerializeField]
    private GameObject[] starList;

    /// <summary>
    /// Starts at -1 so the first Update refreshes the display for any non-negative total.
    /// </summary>
    private int m_currentPoint = -1;

    void Awake()
    {
        txtPoint.text = "0";

        btnClose.onClick.AddListener(OnBtnCloseClick);
        btnExchange.onClick.AddListener(OnBtnExchangeClick);

        btnExchange.gameObject.SetActive(false);
    }

    void Start()
    {

    }

    void OnEnable()
    {

    }

    void Update()
    {
        if (m_currentPoint != UsersManager.Instance.point)
        {
            UpdatePoint();

            m_currentPoint = UsersManager.Instance.point;
        }
    }

    public void InitGetPoint(int getPoint)
    {
        for (int i = 0; i < starList.Length; i++)
        {
            // Shows the first getPoint stars: with 2, stars 0 and 1 are on and the rest are off.
            starList[i].SetActive(i < getPoint);
        }
    }

    private void UpdatePoint()
    {
        int point = UsersManager.Instance.point;
        txtPoint.text = point.ToString();

        btnExchange.interactable = point >= ConfigKeys.EXCHANGE_POINT;
    }

    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupPointUI);
        EventManager.SendEvent(EventSignal.ContinuePlayVideo);
    }


    private void OnBtnExchangeClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupPointUI);
        UIManager.Instance.ShowPopupUI(PopupUI.PopupSubmitAddress);
    }



}
