using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple message box; the caller sets the text with InitMessage after showing it.
/// </summary>
public class PopupMessage : MonoBehaviour
{
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Text txtMessage;

    private void Awake()
    {
        btnClose.onClick.AddListener(OnBtnCloseClick);
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void InitMessage(string message)
    {
        txtMessage.text = message;
    }

    private void OnBtnCloseClick()
    {
        UIManager.Instance.ClosePopupUI(PopupUI.PopupMessage);
    }
}
