using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 调试UI
/// </summary>
public class DebugUI : MonoBehaviour
{
    [SerializeField]
    private Text debugText;
    [SerializeField]
    private Transform content;
    [SerializeField]
    private Button btnClose;

    [HideInInspector]
    public static DebugUI instance = null;
    private Vector2 size;

    void Awake()
    {
        // Whichever instance runs Awake last becomes the static instance.
        instance = this;
        btnClose.onClick.AddListener(OnBtnCloseClick);
        size = GetComponent<RectTransform>().sizeDelta;
    }

    /// <summary>
    /// Shows the panel and adds the message to debugText as a new line.
    /// </summary>
    public void LogMessage(string log)
    {
        this.gameObject.SetActive(true);
        debugText.text += log + "\n";
    }

    private void OnBtnCloseClick()
    {
        debugText.text = string.Empty;
        this.gameObject.SetActive(false);
    }
}
