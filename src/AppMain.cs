using UnityEngine;

/// <summary>
/// 启动入口: 初始化各管理器并显示加载界面
/// </summary>
public class AppMain : MonoBehaviour
{
    public static GameObject AppCanvas;

    [SerializeField]
    private GameObject _canvas;

    // Start runs once every object of the start layout is awake.
    void Start()
    {
        AppCanvas = _canvas;
        ResourceManager.Instance.Init();
        AudioManager.Instance.Init();
        UIManager.Instance.InitUI();
        SDKManager.Instance.Init();
        UIManager.Instance.ShowUI(UIMenu.LoadingUI);
    }

    void Update()
    {
        UsersManager.Instance.OnUpdate();
    }
}
