/*
 * Downloads remote assets as coroutines hosted on GlobalBehaviour and tracks their progress.
 * Resources are registered in one of two places: a shared list that StartDownLoad starts all at
 * once, or groups keyed by a content id that StartDownloadContent starts. Both paths end in
 * LoadResourceByWWW, which fills in the ResourceData and runs its callback. Failed downloads go to
 * a separate list, which StartReDownLoad retries and each successful download prunes. Init must be
 * called first, because every collection is null until then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

//资源数据
public class ResourceManager {
    private static ResourceManager s_pInstance = null;

    //资源列表  load all assest at one time
    private List<ResourceData> _resourceList;
    //记录已下载资料数据 key 是资料Id
    private Dictionary<string, List<ResourceData>> _downLoadedContentData;
    /// <summary>
    /// Each failed ResourceData appears here once; an entry leaves after its own retry succeeds,
    /// since every successful download prunes this list.
    /// </summary>
    private List<ResourceData> _downloadFailedList;//下载失败的数据

    /// <summary>
    /// 返回资源列表
    /// </summary>
    public List<ResourceData> resourceList {
        get {
            return _resourceList;
        }
    }

    /// <summary>
    /// 返回已下载列表数据 key 是内容ID
    /// </summary>
    public Dictionary<string, List<ResourceData>> downLoadedContentDataList {
        get {
            return _downLoadedContentData;
        }
    }

    /// <summary>
    /// 单例
    /// </summary>
    public static ResourceManager Instance {
        get {
            if (s_pInstance == null) {
                s_pInstance = new ResourceManager();
            }

            return s_pInstance;
        }
    }

    public ResourceManager() { }

    /// <summary>
    /// 初始化
    /// </summary>
    public void Init() {
        // Replaces all three collections, so calling Init again forgets every registration and
        // failure.
        this._resourceList = new List<ResourceData>();
        this._downloadFailedList = new List<ResourceData>();
        this._downLoadedContentData = new Dictionary<string, List<ResourceData>>();
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    public void AddResourceData(ref ResourceData data) {
        // Only URLs containing "http" are queued; anything else is dropped silently and counts
        // toward neither progress nor totals.
        if (!string.IsNullOrEmpty(data.url) && data.url.Contains("http")) {
            _resourceList.Add(data);
        }
    }

    /// <summary>
    /// 加载资源,需要传入ID值
    /// </summary>
    public void AddDownLoadContentData(string id, ref ResourceData data) {
        if (!string.IsNullOrEmpty(data.url) && data.url.Contains("http")) {
            List<ResourceData> dataList;
            // The first resource for an id creates its list and later ones append, so registering
            // the same data twice puts it in the list twice.
            if (!_downLoadedContentData.ContainsKey(id)) {
                dataList = new List<ResourceData>();
                _downLoadedContentData.Add(id, dataList);
            }
            else {
                dataList = _downLoadedContentData[id];
            }
            dataList.Add(data);
        }
    }

    /// <summary>
    /// 下载资源内容
    /// </summary>
    public void StartDownloadContent(string id) {
        // An id with no registered resources has nothing to download.
        List<ResourceData> dataList;
        _downLoadedContentData.TryGetValue(id, out dataList);
        if (dataList == null) {
            return;
        }
        for (int i = 0; i < dataList.Count; i++) {
            GlobalBehaviour.Instance.StartCoroutine(LoadResourceByWWW(dataList[i]));
        }
    }

    /// <summary>
    /// 下载单个内容的进度
    /// </summary>
    /// <param name="id">字典的key</param>
    public float DownLoadingContentProgress(string id) {
        // Each resource adds 0 to 1, so the sum is compared with totalContentProgressById. For
        // example, 4 resources with 3 finished and 1 pending give 3 of 4.
        var progress = 0f;
        List<ResourceData> dataList;
        if (!_downLoadedContentData.TryGetValue(id, out dataList)) {
            return progress;
        }
        for (int i = 0; i < dataList.Count; i++) {
            var resourceData = dataList[i];
            progress += resourceData.progress;
        }
        return progress;
    }

    /// <summary>
    /// 总任务量
    /// </summary>
    public int totalContentProgressById(string id) {
        List<ResourceData> dataList;
        // Unknown ids give 0, matching the 0 progress returned above for them.
        return _downLoadedContentData.TryGetValue(id, out dataList) ? dataList.Count : 0;
    }

    /// <summary>
    /// 开始下载
    /// </summary>
    public void StartDownLoad() {
        DebugUI.instance.LogMessage("Total DownLoad Assets Number : " + _resourceList.Count);
        for (int i = 0; i < _resourceList.Count; i++) {
            GlobalBehaviour.Instance.StartCoroutine(LoadResourceByWWW(_resourceList[i]));
        }
    }

    /// <summary>
    /// 去下载字帖练习的资源
    /// </summary>
    public void StartDownLoadCopybookPractice(ResourceData resData, System.Action downLoadedCallBack = null) {
        // downloaded becomes true only on success, so an earlier failure leads to a fresh attempt;
        // callBack is replaced, not added to.
        if (!resData.downloaded) {
            resData.callBack = downLoadedCallBack;
            GlobalBehaviour.Instance.StartCoroutine(LoadResourceByWWW(resData));
        }
        else if (downLoadedCallBack != null) {
            // An already-loaded resource runs the callback at once, synchronously, without
            // starting a coroutine.
            downLoadedCallBack();
        }
    }

    /// <summary>
    /// 重新开始下载所有失败的资源
    /// </summary>
    public void StartReDownLoad() {
        if (_downloadFailedList.Count > 0) {
            for (int i = 0; i < _downloadFailedList.Count; i++) {
                // Retries only resources still not downloaded with fewer than 3 failures; one that
                // has failed 3 times is skipped for good, and each failed retry raises its count.
                if (!_downloadFailedList[i].downloaded && _downloadFailedList[i].downloadErrorTimes < 3) {
                    GlobalBehaviour.Instance.StartCoroutine(LoadResourceByWWW(_downloadFailedList[i]));
                }
            }
        }
    }

    /// <summary>
    /// 目前的进度 总
    /// </summary>
    public float DownLoadingProgress() {
        var progress = 0f;
        // Sums per-resource progress across the shared list; dividing by totalProgress() gives a 0
        // to 1 fraction.
        for (int i = 0; i < _resourceList.Count; i++) {
            var resourceData = _resourceList[i];
            progress += resourceData.progress;
        }
        return progress;
    }

    /// <summary>
    /// 总任务量
    /// </summary>
    public int totalProgress() {
        return _resourceList.Count;
    }

    /// <summary>
    /// 添加下载失败的资源数据
    /// </summary>
    private void AddDownloadFailedResourceData(ref ResourceData data) {
        if (!_downloadFailedList.Contains(data)) {
            _downloadFailedList.Add(data);
        }
    }

    /// <summary>
    /// 遍历检查FailedList里面是否完成一些失败的下载
    /// </summary>
    private void CheckFailedListHasDownloaded() {
        if (_downloadFailedList.Count > 0) {
            // Walking backwards keeps RemoveAt from shifting entries that have not yet been
            // checked.
            for (int i = _downloadFailedList.Count - 1; i >= 0; i--) {
                if (_downloadFailedList[i].downloaded) {
                    _downloadFailedList.RemoveAt(i);
                }
            }
        }
    }

    private IEnumerator LoadResourceByWWW(ResourceData data) {
        WWW www = new WWW(data.url);
        // Yielding the WWW suspends the coroutine until the request finishes, so progress is read
        // once, after completion.
        yield return www;
        data.progress = www.progress;

        if (www.isDone && www.error == null) {
            if (data.type == ResourceType.Picture) {
                Texture2D texture = www.texture;
                // The sprite covers the whole texture, with its pivot at the centre.
                data.picture = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(.5f, .5f));
            }
            else if (data.type == ResourceType.Audio) {
                // Decoded as a streamed 3D MPEG clip; InitAudio then wraps it in its own
                // AudioSource object.
                AudioClip audioClip = www.GetAudioClip(true, true, AudioType.MPEG);
                data.InitAudio(audioClip);
            }
            // Video, Word and Json resources get no decoded object but are still marked complete;
            // progress is set to 1 so the progress sums count this resource as finished.
            data.progress = 1;
            data.DownloadedCallBack();
            // Runs on every success, clearing this resource and any other finished ones from the
            // failed list.
            CheckFailedListHasDownloaded();
        }
        else {
            // The count feeds the limit of 3 in StartReDownLoad; nothing here retries on its own.
            data.downloadErrorTimes++;
            AddDownloadFailedResourceData(ref data);
            Debug.LogWarning("url == " + data.url + " : " + www.error);
        }

        // The WWW is disposed on both paths, after its data has been copied into the ResourceData.
        www.Dispose();
        www = null;
    }
}
