using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 历史记录项
/// </summary>
public class HistoryItem : MonoBehaviour
{
    [SerializeField]
    private Button btnDelete;
    [SerializeField]
    private Text txtDesc;
    [SerializeField]
    private Image itemIcon;


    /// <summary>
    /// The delete listener is added once per item in Awake.
    /// </summary>
    void Awake()
    {
        btnDelete.onClick.AddListener(OnBtnDeleteClick);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void InitData()
    {

    }


    private void OnBtnDeleteClick()
    {

    }
}
