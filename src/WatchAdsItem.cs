/*
 * A selectable item that shows an icon with a lock overlay based on purchase state, cost and VIP
 * status. A click goes through UsersManager's purchase check, and only when that passes is the
 * caller's click function invoked and the icon tinted yellow; ClearSelectedState removes the tint,
 * and OnBuyItemSuccessCallBack removes the lock.
 */
using UnityEngine;
using UnityEngine.UI;

public class WatchAdsItem : MonoBehaviour {
    [SerializeField]
    private Image icon;

    [SerializeField]
    private GameObject lockedIcon;

    [SerializeField]
    private Text itemNameText;

    private ItemAdsData _adsData;
    private Button btnAdsItem;
    private System.Action<ItemAdsData> _clickFunc;
    private System.Action _buyItemSuccessCallBack;

    void Awake() {
        btnAdsItem = GetComponent<Button>();
        btnAdsItem.onClick.AddListener(OnBtnAdsItemClick);
    }

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Init(ItemAdsData data, System.Action<ItemAdsData> clickFunc, System.Action successCallBack) {
        _adsData = data;
        _clickFunc = clickFunc;
        _buyItemSuccessCallBack = successCallBack;
        icon.sprite = data.iconResourceData.picture;
        icon.SetNativeSize();
        // Unlocked when already bought, when cost is 0, or when cost is -1 and the user is a VIP;
        // for example cost -1 for a non-VIP user, or any other cost not yet bought, shows the
        // lock.
        if (data.hasBuy) {
            lockedIcon.SetActive(false);
        }
        else if (data.cost == 0) {
            lockedIcon.SetActive(false);
        }
        else if (data.cost == -1 && UsersManager.Instance.IsVip) {
            lockedIcon.SetActive(false);
        }
        else {
            lockedIcon.SetActive(true);
        }
        itemNameText.text = data.name;
        // The name is assigned but its text object is hidden.
        itemNameText.gameObject.SetActive(false);
    }

    public void ClearSelectedState() {
        icon.color = new Color(1, 1, 1);
    }

    private void OnBtnAdsItemClick() {
        // Nothing happens without a click function; the success callback given to Init is handed
        // to the purchase check here.
        if (_clickFunc != null && UsersManager.Instance.CheckHasBuyItem(_adsData, _buyItemSuccessCallBack)) {
            _clickFunc(_adsData);
            // Yellow tint marks the selected item until ClearSelectedState sets it back to white.
            icon.color = new Color(1, 1, 0);
        }
    }

    public void OnBuyItemSuccessCallBack() {
        lockedIcon.gameObject.SetActive(false);
    }

    public void OnSelected() {
        // Lets code trigger the same checked click path a tap would.
        OnBtnAdsItemClick();
    }
}
