/*
 * One tile in the watch-animation list. Init stores the data, shows its icon and blanks the name,
 * and a click opens the AnimationContentUI screen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class WatchAnimationItem : MonoBehaviour
{
    [SerializeField]
    private Image itemIcon;

    [SerializeField]
    private Text itemName;

    private WatchAnimationData _itemData;
    private Button btnItem;

    private void Awake ()
    {
        // Needs a child named "ItemIcon" that carries a Button.
        btnItem = transform.Find("ItemIcon").GetComponent<Button>();
        btnItem.onClick.AddListener(OnBtnItemClick);
    }

    // Use this for initialization
    void Start ()
    {
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public void Init(WatchAnimationData data)
    {
        _itemData = data;
        itemIcon.sprite = data.iconResourceData.picture;
        itemName.text = string.Empty;
    }

    private void OnBtnItemClick()
    {
        // Opens the same screen whichever tile is clicked.
        UIManager.Instance.ShowUI(UIMenu.AnimationContentUI);
    }
}
