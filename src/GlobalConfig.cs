/*
 * Holds the app's content catalogue in one shared instance that is created on first use. InitData
 * turns a parsed config JSON into six typed lists. The lookup, download-flag and purchase-flag
 * methods below then search or update those same lists in place. InitData must run before any
 * other member, because every list is null until it does. Picture-literacy entries hold items, and
 * items hold words, so lookups by word walk all three levels and return the first match.
 * SetQrCodeValue maps a scanned code to a picture entry and one of its items, then opens the
 * asset-loading popup.
 */
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 配置数据
/// </summary>
public class GlobalConfig {
	private static GlobalConfig s_pInstance = null;

	public GlobalConfig() {}

	public static GlobalConfig Instance {
		get {
			if (s_pInstance == null) {
				s_pInstance = new GlobalConfig();
			}
			return s_pInstance;
		}
	}

	public string version;
	public string adsImageUrl;
	public string adsLinkUrl;
	public bool needPictureLiteracyDataSplitDownLoad;

	private List<PictureLiteracyData> _pictureLiteracyDataList;
	private List<InterestingLiteracyData> _interestingLiteracyDataList;
	private List<CopybookPracticeData> _copybookPracticeDataList;
	private List<WatchAnimationData> _watchAnimationDataList;
	private List<AnimationContentData> _animationContentDataList;
	private List<LiteracyContentData> _literacyContentDataList;

	/// <summary>
	/// Config Data 初始化
	/// </summary>
	public void InitData(JSONNode json) {
		// Every list is replaced on each call, so calling InitData again discards earlier entries
		// and any flags set on them.
		_pictureLiteracyDataList = new List<PictureLiteracyData>();
		_interestingLiteracyDataList = new List<InterestingLiteracyData>();
		_copybookPracticeDataList = new List<CopybookPracticeData>();
		_watchAnimationDataList = new List<WatchAnimationData>();
		_animationContentDataList = new List<AnimationContentData>();
		_literacyContentDataList = new List<LiteracyContentData>();

		// The ads fields are only overwritten when their key is present, so a value from an
		// earlier call survives a config that lacks it.
		if (json.ContainsKey("adsImageUrl")) {
			this.adsImageUrl = json["adsImageUrl"];
		}
		if (json.ContainsKey("adsLinkUrl")) {
			this.adsLinkUrl = json["adsLinkUrl"];
		}

		JSONNode pictureLiteracyJson = json["PictureLiteracy"];
		for (int i = 0; i < pictureLiteracyJson.Count; i++) {
			// Each entry is deserialized from its own JSON text, then itemList is rebuilt by hand
			// from the nested itemList array.
			PictureLiteracyData pictureData = PictureLiteracyData.CreateFromJSON(pictureLiteracyJson[i].ToString());
			pictureData.itemList = new List<ItemAdsData>();
			JSONNode itemListJson = pictureLiteracyJson[i]["itemList"];
			for (int j = 0; j < itemListJson.Count; j++) {
				ItemAdsData adsData = ItemAdsData.CreateFromJSON(itemListJson[j].ToString());
				if (itemListJson[j].ContainsKey("cost")) {
					adsData.cost = itemListJson[j]["cost"];
				}
				else {
					// With no cost in the config, the item gets a random integer cost from 0 to 4,
					// because Unity's integer Random.Range excludes its upper bound; the value can
					// differ on every load.
					adsData.cost = Random.Range(0, 5);
				}
				adsData.wordList = new List<WordData>();
				// Words come from the item's nameList array and are stored in wordList, which
				// GetItemAdsData and GetWordData search.
				JSONNode wordListJson = itemListJson[j]["nameList"];
				for (int k = 0; k < wordListJson.Count; k++) {
					WordData wordData = WordData.CreateFromJSON(wordListJson[k].ToString());
					adsData.wordList.Add(wordData);
				}
				pictureData.itemList.Add(adsData);
			}
			// InitResourceData is called only after every item and word has been attached to the
			// entry.
			pictureData.InitResourceData();
			_pictureLiteracyDataList.Add(pictureData);
		}


		if (json.ContainsKey("InterestingLiteracy")) {
			JSONNode interestingLiteracyJson = json["InterestingLiteracy"];
			for (int i = 0; i < interestingLiteracyJson.Count; i++) {
				InterestingLiteracyData interestingLiteracyData = InterestingLiteracyData.CreateFromJSON(interestingLiteracyJson[i].ToString());
				// Here InitResourceData runs before cost is set, the reverse of the order used for
				// picture items above.
				interestingLiteracyData.InitResourceData();
				if (interestingLiteracyJson[i].ContainsKey("cost")) {
					interestingLiteracyData.cost = interestingLiteracyJson[i]["cost"];
				}
				else {
					// Same random 0 to 4 default cost as picture items when the config gives none.
					interestingLiteracyData.cost = Random.Range(0, 5);
				}
				_interestingLiteracyDataList.Add(interestingLiteracyData);
			}
		}

		JSONNode copybookPracticeListJson = json["CopybookPractice"];
		for (int i = 0; i < copybookPracticeListJson.Count; i++) {
			CopybookPracticeData copybookPracticeData = CopybookPracticeData.CreateFromJSON(copybookPracticeListJson[i].ToString());
			copybookPracticeData.InitResourceData();
			_copybookPracticeDataList.Add(copybookPracticeData);
		}

		if (json.ContainsKey("WatchAnimation")) {
			JSONNode watchAnimationListJson = json["WatchAnimation"];
			for (int i = 0; i < watchAnimationListJson.Count; i++) {
				WatchAnimationData watchAnimationData = WatchAnimationData.CreateFromJSON(watchAnimationListJson[i].ToString());
				watchAnimationData.InitResourceData();
				_watchAnimationDataList.Add(watchAnimationData);
			}
		}

		if (json.ContainsKey("AnimationContent")) {
			JSONNode animationContentJson = json["AnimationContent"];
			for (int i = 0; i < animationContentJson.Count; i++) {
				AnimationContentData animationContentData = AnimationContentData.CreateFromJSON(animationContentJson[i].ToString());
				animationContentData.InitResourceData();
				_animationContentDataList.Add(animationContentData);
			}
		}

		if (json.ContainsKey("LiteracyContent")) {
			JSONNode literacyContentJson = json["LiteracyContent"];
			for (int i = 0; i < literacyContentJson.Count; i++) {
				LiteracyContentData literacyContentData = LiteracyContentData.CreateFromJSON(literacyContentJson[i].ToString());
				literacyContentData.InitResourceData();
				// answerDataList is filled from the AnswerList array after the entry's own
				// InitResourceData call.
				literacyContentData.answerDataList = new List<AnswerData>();
				JSONNode answerListJson = literacyContentJson[i]["AnswerList"];
				for (int j = 0; j < answerListJson.Count; j++) {
					AnswerData answerData = AnswerData.CreateFromJSON(answerListJson[j].ToString());
					answerData.InitResourceData();
					literacyContentData.answerDataList.Add(answerData);
				}
				_literacyContentDataList.Add(literacyContentData);
			}
		}
	}

	/// <summary>
	/// 根据其ID返回图文识字资料
	/// </summary>
	public PictureLiteracyData GetPictureLiteracyData(string id) {
		// Linear search by id; the first entry with that id wins, and an unknown id yields null.
		for (int i = 0; i < _pictureLiteracyDataList.Count; i++) {
			if (_pictureLiteracyDataList[i].id == id) {
				return _pictureLiteracyDataList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 根据其ID返回视听说资料
	/// </summary>
	public LiteracyContentData GetLiteracyContentData(string id) {
		for (int i = 0; i < _literacyContentDataList.Count; i++) {
			if (_literacyContentDataList[i].id == id) {
				return _literacyContentDataList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 根据传入的ID返回下一个视听说资料
	/// </summary>
	public LiteracyContentData GetNextLiteracyContentData(string id) {
		// With ids A, B, C: "A" gives B, and "C" gives null because index becomes 3, which equals
		// Count. An id not in the list leaves index at 0, so A is returned.
		int index = 0;
		for (int i = 0; i < _literacyContentDataList.Count; i++) {
			if (_literacyContentDataList[i].id == id) {
				index = i + 1;
				break;
			}
		}
		if (index >= _literacyContentDataList.Count) {
			return null;
		}
		return _literacyContentDataList[index];
	}

	/// <summary>
	/// 根据其名称返回字帖练习数据
	/// </summary>
	public CopybookPracticeData GetCopyBookPracticeData(string name) {
		for (int i = 0; i < _copybookPracticeDataList.Count; i++) {
			// Matches on name rather than id.
			if (_copybookPracticeDataList[i].name == name) {
				return _copybookPracticeDataList[i];
			}
		}
		return null;
	}

	/// <summary>
	/// 根据其productId 和 itemAdsId返回图文识字Ads资料
	/// </summary>
	public ItemAdsData GetItemAdsDataWithId(string productId, string itemId) {
		// itemId is an integer string. Example: "3" matches the item whose id is 3; a missing or
		// non-numeric itemId matches no item.
		if (!int.TryParse(itemId, out int id)) {
			return null;
		}
		// Only items under the entry whose id equals productId are searched, and item ids are
		// compared as integers, so "03" also matches item 3.
		for (int i = 0; i < _pictureLiteracyDataList.Count; i++) {
			if (_pictureLiteracyDataList[i].id == productId) {
				for (int j = 0; j < _pictureLiteracyDataList[i].itemList.Count; j++) {
					var pictureAdsData = _pictureLiteracyDataList[i].itemList[j];
					if (pictureAdsData.id == id) {
						return pictureAdsData;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 根据其NAME返回图文识字Ads资料
	/// </summary>
	public ItemAdsData GetItemAdsData(string name) {
		// Returns the first item, in config order, whose word list contains the word; a word
		// shared by several items always resolves to the earliest one.
		for (int i = 0; i < _pictureLiteracyDataList.Count; i++) {
			for (int j = 0; j < _pictureLiteracyDataList[i].itemList.Count; j++) {
				var pictureAdsData = _pictureLiteracyDataList[i].itemList[j];
				for (int k = 0; k < pictureAdsData.wordList.Count; k++) {
					if (pictureAdsData.wordList[k].word == name) {
						return pictureAdsData;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 根据其NAME返回图文识字WordData资料
	/// </summary>
	public WordData GetWordData(string name) {
		// Same walk as GetItemAdsData, but returns the matching WordData itself.
		for (int i = 0; i < _pictureLiteracyDataList.Count; i++) {
			for (int j = 0; j < _pictureLiteracyDataList[i].itemList.Count; j++) {
				var pictureAdsData = _pictureLiteracyDataList[i].itemList[j];
				for (int k = 0; k < pictureAdsData.wordList.Count; k++) {
					if (pictureAdsData.wordList[k].word == name) {
						return pictureAdsData.wordList[k];
					}
				}
			}
		}
		return null;
	}

	public void SetPictureLiteracyDataDownloaded (string id) {
		for (int i = 0; i < _pictureLiteracyDataList.Count; i++) {
			// Every entry with this id is flagged, not just the first one.
			if (_pictureLiteracyDataList[i].id == id) {
				_pictureLiteracyDataList[i].SetDownLoaded();
			}
		}
	}

	public void SetLiteracyContentDataDownloaded(string id) {
		for (int i = 0; i < _literacyContentDataList.Count; i++) {
			if (_literacyContentDataList[i].id == id) {
				_literacyContentDataList[i].SetDownLoaded();
			}
		}
	}

	public enum CostType {
		VIP = -1,
		FREE = 0
	}

	/// <summary>
	/// 返回图文识字资料
	/// </summary>
	public List<PictureLiteracyData> pictureLiteracyDataList {
		get {
			return this._pictureLiteracyDataList;
		}
	}

	/// <summary>
	/// 返回有趣识字资料
	/// </summary>
	public List<InterestingLiteracyData> interestingLiteracyDataList {
		get {
			return _interestingLiteracyDataList;
		}
	}

	/// <summary>
	/// 返回看字帖资料
	/// </summary>
	public List<CopybookPracticeData> copybookPracticeDataList {
		get {
			return _copybookPracticeDataList;
		}
	}

	/// <summary>
	/// 返回看看动画资料
	/// </summary>
	public List<WatchAnimationData> watchAnimationDataList {
		get {
			return _watchAnimationDataList;
		}
	}

	/// <summary>
	/// 返回动画视听说
	/// </summary>
	public List<AnimationContentData> animationContentDataList {
		get {
			return _animationContentDataList;
		}
	}

	/// <summary>
	/// 返回视听说资料
	/// </summary>
	public List<LiteracyContentData> literacyContentDataList {
		get {
			return _literacyContentDataList;
		}
	}

	public void SetInterestingLiteracyDataHasBuy(BaseObject data) {
		for (int i = 0; i < _interestingLiteracyDataList.Count; i++) {
			_interestingLiteracyDataList[i].hasBuy = true;
		}
	}

	public void SetItemAdsDataHasBuy(BaseObject data) {
		for (int i = 0; i < _pictureLiteracyDataList.Count; i++) {
			List<ItemAdsData> list = _pictureLiteracyDataList[i].itemList;
			for (int j = 0; j < list.Count; j++) {
				list[j].hasBuy = true;
			}
		}
	}

	public void SetInterestingLiteracyDataHasBuy(int id) {
		for (int i = 0; i < _interestingLiteracyDataList.Count; i++) {
			_interestingLiteracyDataList[i].hasBuy = true;
		}
	}

	public void SetItemAdsDataHasBuy(int id) {
		for (int i = 0; i < _pictureLiteracyDataList.Count; i++) {
			List<ItemAdsData> list = _pictureLiteracyDataList[i].itemList;
			for (int j = 0; j < list.Count; j++) {
				list[j].hasBuy = true;
			}
		}
	}

	public BaseObject GetProductData(int id) {
		// Interesting-literacy entries are searched before picture items, so if both share an id,
		// the interesting-literacy entry is returned.
		for (int i = 0; i < _interestingLiteracyDataList.Count; i++) {
			if (_interestingLiteracyDataList[i].id == id) {
				return _interestingLiteracyDataList[i];
			}
		}

		for (int i = 0; i < _pictureLiteracyDataList.Count; i++) {
			List<ItemAdsData> list = _pictureLiteracyDataList[i].itemList;
			for (int j = 0; j < list.Count; j++) {
				if (list[j].id == id) {
					return list[j];
				}
			}
		}
		return null;
	}

	/// <summary>
	/// 确认扫到的二维码是否是本应用的，否则提示二维码错误
	/// </summary>
	public void SetQrCodeValue(string qrCodeString) {
		// A null or empty string is ignored without any message.
		if (!string.IsNullOrEmpty(qrCodeString)) {
			JSONNode message = JSON.Parse(qrCodeString);

			if (message != null) {
				// Both ids are read as strings; subProductId is later parsed as an integer by
				// GetItemAdsDataWithId.
				var productId = (string)message["productId"];
				var subProductId = (string)message["subProductId"];
				DebugUI.instance.LogMessage("json : " + message.ToString() + 
					" productId : " + productId + "  subProductId : " + subProductId);

				PictureLiteracyData pictureLiteracyData = GetPictureLiteracyData(productId);
				ItemAdsData itemAdsData = GetItemAdsDataWithId(productId, subProductId);
				// IndexOf gives -1 when the product is unknown; clamping to 0 keeps the index in
				// range, though that case then takes the error branch below.
				int index = _pictureLiteracyDataList.IndexOf(pictureLiteracyData);
				if (index == -1) {
					index = 0;
				}

				if (pictureLiteracyData != null) {
					var loadAssetPopupUI = UIManager.Instance.ShowPopupUI (PopupUI.PopupLoadingAsset);
					// itemAdsData is null when subProductId is missing or names no item of this
					// product; the popup still opens for the whole product.
					loadAssetPopupUI.GetComponent<PopupLoadingAsset> ().StartLoading (pictureLiteracyData, index, itemAdsData);
				}
				else {
					DebugUI.instance.LogMessage("product id doesnt in config.json");
					UIManager.Instance.ShowPopupMessage(ConfigKeys.QRCODE_ERROR);
				}
			}
			else {
				// Reached when JSON.Parse returns null for the scanned text.
				DebugUI.instance.LogMessage("qrcode error!");
				UIManager.Instance.ShowPopupMessage(ConfigKeys.QRCODE_ERROR);
			}
		}
	}
}
