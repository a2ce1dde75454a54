/*
 * One tile in the picture literacy list: Init stores its data and list position and shows the icon
 * and name, and a click opens the asset loading popup with that same data and index.
 */
using UnityEngine;
using UnityEngine.UI;

public class PictureLiteracyItem : MonoBehaviour {
    [SerializeField]
    private Image icon;

    [SerializeField]
    private Text nameText;

    private PictureLiteracyData _itemData;
    private Button btnItem;
    private int m_currentIndex;

	// Use this for initialization
	void Awake () {
        btnItem = GetComponent<Button>();
        btnItem.onClick.AddListener(OnBtnItemClick);
	}
	
	void Start () {
		
	}

	// Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Must run before any click, since the click handler passes _itemData on as it is; index
    /// defaults to 0.
    /// </summary>
    public void Init(PictureLiteracyData data, int index = 0) {
        _itemData = data;
        m_currentIndex = index;
        icon.sprite = data.iconResourceData.picture;
        nameText.text = data.name;
    }

    private void OnBtnItemClick() {
        var loadingPopup = UIManager.Instance.ShowPopupUI(PopupUI.PopupLoadingAsset);
        // The third argument is passed as null.
        loadingPopup.GetComponent<PopupLoadingAsset>().StartLoading(_itemData, m_currentIndex, null);
    }
}
