/*
 * Runs the startup screen: it shows a rules panel until the player accepts it, requests the server
 * config, then downloads resources and shows their progress until a start button appears. Start
 * loads users, asks for the server time and sends the config request. OnGetConfigResponse either
 * offers a retry on a null response or fills GlobalConfig, sets _startLoadingTime and starts the
 * download. Update polls progress only while _startLoadingTime is positive, and setting it back to
 * zero ends polling and reveals btnStart. Accepting the rules writes a PlayerPrefs key that Awake
 * checks on later launches; cancelling quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class LoadingUI : MonoBehaviour {
    [SerializeField]
    private Text loadingTxt;

    [SerializeField]
    private Transform leftWing;

    [SerializeField]
    private Transform rightWing;

    [SerializeField]
    private GameObject ruleObj;

    [SerializeField]
    private Button btnAccept;

    [SerializeField]
    private Button btnCancel;

    [SerializeField]
    private Button btnStart;

    [SerializeField]
    private Button btnRetry;
    /// <summary>
    /// Doubles as the loading flag: 0 means no download is being tracked, and any positive value
    /// makes Update poll progress.
    /// </summary>
    private float _startLoadingTime;
    private float fakeProgress;
    private float loadingTime = 4f;
    private float wordRectWidth = 900f;
    private float wordRectHeight = 900f;
   

    void Awake() {
        btnStart.onClick.AddListener(OnBtnStartClick);
        btnStart.gameObject.SetActive(false);
        btnRetry.onClick.AddListener(OnBtnRetryClick);
        btnRetry.gameObject.SetActive(false);
        btnAccept.onClick.AddListener(OnBtnAcceptClick);
        btnCancel.onClick.AddListener(OnBtnCancelClick);
        ruleObj.SetActive(false);
        // Only the presence of the key matters, not its stored value, so once accepted the panel
        // stays hidden on every later launch.
        var hasAccepted = PlayerPrefs.HasKey("pridarel_acceptRule");
        ruleObj.SetActive(!hasAccepted);
    }
    // Use this for initialization
    void Start() {
        UsersManager.Instance.Load();
        ConnectionManager.Instance.GetServerTime();

        ConnectionManager.Instance.SendHttpRequest(Protocol.CONFIG, OnGetConfigResponse);
    }

    private void OnEnable() {
        AudioManager.Instance.PlayAudio(Audio.Txa);
        LoopMove(leftWing, false, true);
        LoopMove(rightWing, false, false);
    }

    // Update is called once per frame
    void Update() {
        if (_startLoadingTime > 0) {
            var downProgress = ResourceManager.Instance.DownLoadingProgress();
            var totalProgress = ResourceManager.Instance.totalProgress();
            // The cast happens before the modulo, so 45 of 90 gives 50%, and a finished 90 of 90
            // gives 100 % 100 = 0, but the label is hidden later in that same frame.
            loadingTxt.text = "Loading " +  (int)(downProgress / totalProgress * 100) % 100 + "%";
            if (downProgress >= totalProgress) {
                _startLoadingTime = 0;
                loadingTxt.gameObject.SetActive(false);
                btnStart.gameObject.SetActive(true);
            }
        }
    }
    private void OnGetConfigResponse(JSONNode req, JSONNode resp) {
        // A null response puts the retry button up, and retrying sends the same request back to
        // this handler.
        if (resp == null) {
            loadingTxt.text = "网络信号差, 请点击按钮重新加载!";
            btnRetry.gameObject.SetActive(true);
            return;
        }
        
        GlobalConfig.Instance.InitData(resp);
        Debug.Log("server json load success");
        // Making this nonzero is what starts the progress polling in Update.
        _startLoadingTime = Time.realtimeSinceStartup;
        ResourceManager.Instance.StartDownLoad();
    }

    private void LoadLocalConfig() {
        ConnectionManager.Instance.InitServerConfig();
        _startLoadingTime = Time.realtimeSinceStartup;
    }
    private void OnBtnRetryClick() {
        btnRetry.gameObject.SetActive(false);
        loadingTxt.text = "Loading......";
        ConnectionManager.Instance.SendHttpRequest(Protocol.CONFIG, OnGetConfigResponse);
    }

    public void OnBtnRuleClick(int type) {
        var rulePopup = UIManager.Instance.ShowPopupUI(PopupUI.PopupUserRuleUI);
        rulePopup.GetComponent<PopupUserRuleUI>().Init(type);
    }

    private void OnBtnAcceptClick() {
        ruleObj.SetActive(false);
        PlayerPrefs.SetString("pridarel_acceptRule","Accepted");
    }

    private void OnBtnCancelClick() {
        Application.Quit();
    }


    private void OnBtnStartClick() {
        EnterMainUI();
    }
    private void EnterMainUI() {
        UIManager.Instance.ShowUI(UIMenu.PictureLiteracyUI);
        AudioManager.Instance.PlayAudio(Audio.Indexwelcome, false);


        UsersManager.Instance.GetVipConfig();

        // The openid, VIP check and user info request run only when user info is already loaded;
        // otherwise only the VIP config is fetched.
        if (UsersManager.Instance.IsUserInfoLoaded) {
            var openId = UsersManager.Instance.userVo.openid;
            SDKManager.Instance.SetOpenId(openId);
            UsersManager.Instance.CheckVip();
            SDKManager.Instance.SendGetUserInfoRequest(openId, string.Empty);
        }
    }

    // 每隔固定的时间进行左右两个翅膀的旋转
    private void LoopMove(Transform trans, bool isFinished = false, bool isLeft = false) {
        // The left wing gets a Y rotation of 180 so it mirrors the right; each wing tilts to 10
        // degrees on Z over one second, returns to 0, and each tween's OnComplete starts the next,
        // so the swing repeats with no end.
        Vector3 v1 = isLeft ? new Vector3(0, 180, 10) : new Vector3(0, 0, 10);
        Vector3 v2 = isLeft ? new Vector3(0, 180, 0) : new Vector3(0, 0, 0);
        if (!isFinished) {
            trans.DOLocalRotate(v1, 1f, 0).OnComplete(() => {
                isFinished = true;
                LoopMove(trans, isFinished, isLeft);
            });
        }
        else {
            trans.DOLocalRotate(v2, 1f, 0).OnComplete(() => {
                isFinished = false;
                LoopMove(trans, isFinished, isLeft);
            });
        }
    }


    // Test get json file
    private IEnumerator TestGetJsonFile() {
        string url = "https://config.example/config.json";
        WWW www = new WWW(url);
        yield return www;
        if (www.isDone && www.error == null) {
            var resultStr = www.text;
            var jsonObj = JSON.Parse(resultStr);
            Debug.Log(jsonObj.ToString());
        }
        www.Dispose();
        www = null;
    }

}
