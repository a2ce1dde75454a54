/*
 * Picture literacy screen that rebuilds its item tiles from GlobalConfig's list on every enable
 * and offers buttons for settings, the copybook screen and, hidden by default, back. Each tile is
 * instantiated from itemRes under container and tracked in _itemList so the next rebuild can
 * destroy it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PictureLiteracyUI : MonoBehaviour {
    [SerializeField]
    private GameObject itemRes;

    [SerializeField]
    private Transform container;

    [SerializeField]
    private Button btnBack;

    [SerializeField]
    private Button btnSetting;

    [SerializeField]
    private Button btnZiTie;
    private List<PictureLiteracyItem> _itemList = new List<PictureLiteracyItem>();

    void Awake() {
        btnBack.onClick.AddListener(OnBtnBackClick);
        btnSetting.onClick.AddListener(OnBtnSettingClick);
        btnZiTie.onClick.AddListener(OnBtnZiTieClick);
        // Back is hidden from the start; its handler would show this same screen again.
        btnBack.gameObject.SetActive(false);
    }

	// Use this for initialization
	void Start () {

	}

    void OnEnable() {
        // Rebuilding on each enable keeps the tiles in step with any change to the config list
        // since the last time the screen was shown.
        InitData();
        if (!string.IsNullOrEmpty(GlobalConfig.Instance.adsImageUrl) && !string.IsNullOrEmpty(GlobalConfig.Instance.adsLinkUrl)) {
            UIManager.Instance.ShowPopupUI(PopupUI.PopupAdsImage);
        }
    }

    // Update is called once per frame
    void Update () {
		
	}

    public void InitData() {
        // Old tiles are removed first so repeated enables do not stack duplicates.
        ClearItemList();
        var list = GlobalConfig.Instance.pictureLiteracyDataList;
        // A null list leaves the screen empty; an empty list does the same through the loop.
        if (list == null) {
            return;
        }
        for (int i = 0; i < list.Count; i++) {
            var item = Object.Instantiate(itemRes, container);
            var pictureItem = item.GetComponent<PictureLiteracyItem>();
            // Each tile receives its position i, which its click later hands to the loading popup.
            pictureItem.Init(list[i], i);
            _itemList.Add(pictureItem);
        }
    }

    private void ClearItemList() {
        for (int i = 0; i < _itemList.Count; i++) {
            // Unity's Destroy takes effect at the end of the frame, so old tiles remain until then
            // while the list is emptied at once.
            Destroy(_itemList[i].gameObject);
        }
        _itemList.Clear();
    }

    private void OnBtnBackClick() {
        UIManager.Instance.ShowUI(UIMenu.PictureLiteracyUI);
    }

    private void OnBtnSettingClick() {
        PopupParentalVerification.needShowSettingUI = true;
        UIManager.Instance.ShowPopupUI(PopupUI.PopupParentalVerification);
    }

    private void OnBtnZiTieClick() {
        UIManager.Instance.ShowUI(UIMenu.CopybookPracticeUI);
        AudioManager.Instance.PlayAudio(Audio.Xiaoxieyixie);
    }
}
