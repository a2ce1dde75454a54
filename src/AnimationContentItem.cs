/*
 * Shows one animation content entry as a clickable icon. Init stores the entry's data and sets the
 * icon sprite, and a click broadcasts that stored data through EventManager.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class AnimationContentItem : MonoBehaviour
{
    [SerializeField]
    private Image itemIcon;

    [SerializeField]
    private Text itemName;

    private AnimationContentData _itemData;
    private Button btnItem;

    private void Awake ()
    {
        // Needs a child named "ItemIcon" that carries a Button, or Awake fails before the listener
        // is added.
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

    public void Init(AnimationContentData data)
    {
        _itemData = data;
        itemIcon.sprite = data.iconResourceData.picture;
    }
    
    private void OnBtnItemClick()
    {
        // A click before Init sends null as the data.
        EventManager.SendEvent(EventSignal.AnmationContentIndex, _itemData, false);
    }
}
