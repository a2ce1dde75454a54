/*
 * QR code scanning screen: StartScanning opens the first camera, shows its feed and decodes one
 * frame per second with ZXing, while a scan line image slides back and forth. A decoded code, a 20
 * second timeout, the close button and the learn button all go through OnClose, which stops the
 * camera, cancels the repeating scan and returns to the main menu.
 */
using UnityEngine;
using ZXing;
using UnityEngine.UI;
using DG.Tweening;

public class QRCodeUI : MonoBehaviour {
    [SerializeField]
    private RawImage m_cameraTexture;

    [SerializeField]
    private Image qrScanImage;

    [SerializeField]
    private Button btnLearn;

    [SerializeField]
    private Button btnClose;

    private WebCamTexture m_webCameraTexture;
	//二维码解析
	private BarcodeReader m_barcodeReader = new BarcodeReader();
	//是否正在扫描二维码
	private bool m_IsScanning = false;
    //开始的时间
    private float m_StartTime;
    private bool _isScanMoveEnd;
    /// <summary>
    /// Local positions the scan line moves between, one second per leg.
    /// </summary>
    private Vector3 scanStartPosition = new Vector3(-660, 0, 0);
    private Vector3 scanEndPosition = new Vector3(73, 0, 0);
    void Awake() {
        btnLearn.onClick.AddListener(OnBtnLearnClick);
        btnClose.onClick.AddListener(OnClose);
    }

    void OnEnable() {
        // Kills any tween left on the scan line before starting a new loop, so repeated enables do
        // not run two loops at once.
        qrScanImage.transform.DOKill();
        ScanLoopMove();
    }

    void Update () {
		//计时
        if (m_IsScanning && m_StartTime > 0 && Time.realtimeSinceStartup - m_StartTime >= 20) {
            // Fires once 20 seconds of real time have passed since StartScanning; OnClose resets
            // m_IsScanning and m_StartTime, so it does not fire again.
            OnClose();
        }
	}

    private void ScanLoopMove() {
        if (!_isScanMoveEnd) {
            qrScanImage.transform.DOLocalMove(scanEndPosition, 1f).OnComplete(() => {
                _isScanMoveEnd = true;
                ScanLoopMove();
            });
        }
        else {
            qrScanImage.transform.DOLocalMove(scanStartPosition, 1f).OnComplete(() => {
                _isScanMoveEnd = false;
                ScanLoopMove();
            });
        }
    }

    public void StartScanning() {
        //开始扫描二维码
        WebCamDevice[] devices = WebCamTexture.devices;
        // With no camera the method returns before the repeating scan is set up, so nothing is
        // decoded and the timeout never starts.
        if (devices.Length <= 0) {
            DebugUI.instance.LogMessage("No Avaliable Camera!!");
            return;
        }
        string deviceName = devices[0].name;
        // Asks the first listed device for a feed at the screen's resolution.
        m_webCameraTexture = new WebCamTexture(deviceName, Screen.width, Screen.height);
        m_cameraTexture.texture = m_webCameraTexture;
        m_webCameraTexture.Play();
        //开启定时器
        InvokeRepeating("ScanQRCode", 1.0f, 1.0f);
        // The timer starts here, and the scanning began just above runs once per second after a
        // one second delay.
        m_StartTime = Time.realtimeSinceStartup;
        m_IsScanning = true;
    }

    private void ScanQRCode() {
        //获取摄像头下的像素信息
        Color32[] colors = m_webCameraTexture.GetPixels32();
        // Decodes the whole current camera frame; a null result means no code was found and the
        // next call one second later tries again.
        Result result = m_barcodeReader.Decode(colors, m_webCameraTexture.width, m_webCameraTexture.height);
        if (result != null) {
            // Closing first stops the camera and the repeating scan, so no further decode runs
            // before the decoded text is passed to GlobalConfig.
            OnClose();
            GlobalConfig.Instance.SetQrCodeValue(result.Text);
        }
    }

    private void OnBtnLearnClick() {
        OnClose();
        UIManager.Instance.ShowPopupUI(PopupUI.PopupGoToLearn);
    }

    /// <summary>
    /// Stops and releases the camera, cancels every Invoke on this component, and returns to the
    /// main menu.
    /// Every exit path uses this.
    /// </summary>
    private void OnClose() {
        m_IsScanning = false;
        m_StartTime = 0;
        // The null check lets OnClose run even when no camera was ever opened.
        if (m_webCameraTexture != null) {
            m_webCameraTexture.Stop();
            Destroy(m_webCameraTexture);
        }
        m_cameraTexture.texture = null;
        // Cancels every pending Invoke on this component, which includes the repeating ScanQRCode.
        CancelInvoke();
        UIManager.Instance.HideUI(UIMenu.QRCodeUI);
        UIManager.Instance.ShowUI(UIMenu.MainUI);
    }
}
