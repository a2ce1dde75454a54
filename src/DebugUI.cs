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
    /// This only hides the panel if it is open. The message is not written to debugText.
    /// </summary>
    public void LogMessage(string log)
    {
        if (this.gameObject.activeSelf)
            this.gameObject.SetActive(false);
    }

    private void OnBtnCloseClick()
    {
        debugText.text = string.Empty;
        this.gameObject.SetActive(false);
    }
}
