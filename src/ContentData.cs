/*
 * Content records parsed from JSON by JsonUtility, whose InitResourceData methods turn URLs into
 * ResourceData entries for ResourceManager. AddResource registers a URL for download at start,
 * while the protected AddContent registers it under the record's id. Which of the two a field goes
 * through decides when it is fetched: PictureLiteracyData takes its own icon at start but its
 * items' and words' icons with the content. InitResourceData must run after parsing, and for
 * DownLoadData records after id is set, since AddContent keys by id. CopybookPracticeData's
 * version only wraps its URL without registering it.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 需要在加载弹窗里下载内容的资料; 内容资源以id登记到ResourceManager
/// </summary>
[System.Serializable]
public class DownLoadData {
	public string id;

	/// <summary>
	/// JsonUtility ignores properties, so this is false after parsing until SetDownLoaded is
	/// called.
	/// </summary>
	public bool hasAssetDownloaded { get; private set; }

	public void SetDownLoaded() {
		hasAssetDownloaded = true;
	}

	protected ResourceData AddContent(string url, ResourceType type = ResourceType.Picture) {
		ResourceData data = new ResourceData { url = url, type = type };
		// data is passed by ref, so the returned object is whatever ResourceManager left in it,
		// not necessarily the one made here.
		ResourceManager.Instance.AddDownLoadContentData(id, ref data);
		return data;
	}

	protected List<ResourceData> AddContent(List<string> urls) {
		List<ResourceData> list = new List<ResourceData>();
		// There is one entry per URL, in the same order, all as Picture. An empty list gives an
		// empty list, and a null one throws.
		for (int i = 0; i < urls.Count; i++) {
			list.Add(AddContent(urls[i]));
		}
		return list;
	}

	/// <summary>
	/// 启动时下载的资源
	/// </summary>
	public static ResourceData AddResource(string url, ResourceType type = ResourceType.Picture) {
		ResourceData data = new ResourceData { url = url, type = type };
		// The same ref rule applies: the caller gets what ResourceManager left in data.
		ResourceManager.Instance.AddResourceData(ref data);
		return data;
	}
}

/// <summary>
/// 图文识字: 图标启动时下载, 视频项和字卡图标打开时下载
/// </summary>
[System.Serializable]
public class PictureLiteracyData : DownLoadData {
	public string name;
	public string iconUrl;
	public ResourceData iconResourceData;
	public List<ItemAdsData> itemList;

	public static PictureLiteracyData CreateFromJSON(string json) {
		return JsonUtility.FromJson<PictureLiteracyData>(json);
	}

	public void InitResourceData() {
		iconResourceData = AddResource(iconUrl);
		for (int i = 0; i < itemList.Count; i++) {
			// Item icons and word icons are registered under this lesson's id, so they come with
			// its content, not at start.
			itemList[i].iconResourceData = AddContent(itemList[i].iconUrl);
			for (int j = 0; j < itemList[i].wordList.Count; j++) {
				itemList[i].wordList[j].iconResourceData = AddContent(itemList[i].wordList[j].iconUrl);
			}
		}
	}
}

/// <summary>
/// 图文识字里的一个视频项, cost: 0 免费, >0 价格(元), -1 VIP
/// </summary>
[System.Serializable]
public class ItemAdsData : BaseObject {
	public string iconUrl;
	public string videoUrl;
	public List<WordData> wordList;

	public static ItemAdsData CreateFromJSON(string json) {
		return JsonUtility.FromJson<ItemAdsData>(json);
	}
}

/// <summary>
/// 字卡: word 对应字帖练习的 name, jifen 描红所得积分
/// </summary>
[System.Serializable]
public class WordData {
	public string word;
	public string iconUrl;
	public string wordUrl;
	public int jifen;
	public ResourceData iconResourceData;

	public static WordData CreateFromJSON(string json) {
		return JsonUtility.FromJson<WordData>(json);
	}
}

/// <summary>
/// 有趣识字课, id 与其视听说资料(LiteracyContentData)的 id 相同
/// </summary>
[System.Serializable]
public class InterestingLiteracyData : BaseObject {
	public string iconUrl;

	public static InterestingLiteracyData CreateFromJSON(string json) {
		return JsonUtility.FromJson<InterestingLiteracyData>(json);
	}

	public void InitResourceData() {
		iconResourceData = DownLoadData.AddResource(iconUrl);
	}
}

/// <summary>
/// 字帖练习的一个字; 底图在打开时下载
/// </summary>
[System.Serializable]
public class CopybookPracticeData {
	public string id;
	public string name;
	public string videoUrl;
	public string baseLanPictureUrl;
	public ResourceData baseLanPictureData;
	public int sortNumber;

	public static CopybookPracticeData CreateFromJSON(string json) {
		return JsonUtility.FromJson<CopybookPracticeData>(json);
	}

	public void InitResourceData() {
		// This is not registered with ResourceManager: only the URL is wrapped, and the type is
		// left at its default.
		baseLanPictureData = new ResourceData { url = baseLanPictureUrl };
	}
}

[System.Serializable]
public class WatchAnimationData {
	public string iconUrl;
	public ResourceData iconResourceData;

	public static WatchAnimationData CreateFromJSON(string json) {
		return JsonUtility.FromJson<WatchAnimationData>(json);
	}

	public void InitResourceData() {
		iconResourceData = DownLoadData.AddResource(iconUrl);
	}
}

[System.Serializable]
public class AnimationContentData : BaseObject {
	public string iconUrl;
	public string videoUrl;

	public static AnimationContentData CreateFromJSON(string json) {
		return JsonUtility.FromJson<AnimationContentData>(json);
	}

	public void InitResourceData() {
		iconResourceData = DownLoadData.AddResource(iconUrl);
	}
}

/// <summary>
/// 视听说(答题)内容; 图片和开场语音在加载弹窗里下载
/// </summary>
[System.Serializable]
public class LiteracyContentData : DownLoadData {
	public string bgPictureUrl;
	public List<string> contentPictureUrls;
	public List<string> wordPicUrls;
	public List<string> successPictureUrls;
	public List<string> correctPicUrls;
	public string startAudioUrl;

	public ResourceData bgPicture;
	public List<ResourceData> contentPicturesList;
	public List<ResourceData> wordPicList;
	public List<ResourceData> successPicturesList;
	public List<ResourceData> correctPicList;
	public ResourceData startAudio;
	public List<AnswerData> answerDataList;

	public int contentPicturesCount {
		get {
			// Valid only after InitResourceData has filled the list; before that it throws.
			return contentPicturesList.Count;
		}
	}

	public int successPicturesCount {
		get {
			return successPicturesList.Count;
		}
	}

	public static LiteracyContentData CreateFromJSON(string json) {
		return JsonUtility.FromJson<LiteracyContentData>(json);
	}

	public void InitResourceData() {
		bgPicture = AddContent(bgPictureUrl);
		contentPicturesList = AddContent(contentPictureUrls);
		wordPicList = AddContent(wordPicUrls);
		successPicturesList = AddContent(successPictureUrls);
		correctPicList = AddContent(correctPicUrls);
		// startAudio is the only entry registered as Audio. A null URL list makes AddContent
		// throw.
		startAudio = AddContent(startAudioUrl, ResourceType.Audio);
	}

	/// <summary>
	/// 打乱答题顺序, correctPicList[i] 始终是 answerDataList[i] 的图片
	/// </summary>
	public void RandomAnswerList() {
		// Fisher–Yates shuffle from the last index down: Random.Range(int, int) excludes its upper
		// bound, so j runs over 0..i. With 3 answers, i = 2 swaps with one of 0..2, then i = 1
		// with 0 or 1. Swapping both lists with the same j keeps each answer with its picture,
		// which needs correctPicList to be at least as long. Fewer than two answers leave the
		// order as is.
		for (int i = answerDataList.Count - 1; i > 0; i--) {
			int j = Random.Range(0, i + 1);
			AnswerData answer = answerDataList[i];
			answerDataList[i] = answerDataList[j];
			answerDataList[j] = answer;
			ResourceData picture = correctPicList[i];
			correctPicList[i] = correctPicList[j];
			correctPicList[j] = picture;
		}
	}
}

/// <summary>
/// 一道题: correct 是正确字按钮(Word_n)的序号, cpjifen 答对积分, endPos 答对后图片飞到的位置
/// </summary>
[System.Serializable]
public class AnswerData {
	public string pictureUrl;
	public string audioUrl;
	public string smAudioUrl;
	public string videoUrl;
	public int correct;
	public int cpjifen;
	public Vector3 endPos;

	public ResourceData pictureData;
	public ResourceData audioData;
	public ResourceData smAudioData;

	public static AnswerData CreateFromJSON(string json) {
		return JsonUtility.FromJson<AnswerData>(json);
	}

	public void InitResourceData() {
		// All three are registered at start, the two audio ones as Audio.
		pictureData = DownLoadData.AddResource(pictureUrl);
		audioData = DownLoadData.AddResource(audioUrl, ResourceType.Audio);
		smAudioData = DownLoadData.AddResource(smAudioUrl, ResourceType.Audio);
	}
}
