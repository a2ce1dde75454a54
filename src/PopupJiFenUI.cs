/*
 * Floating points popup. Init shows "+" with the amount, plays a random encouragement clip, and
 * slides the text 350 units up over one second. After that the popup closes itself and the text
 * returns to its start position for the next use.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupJiFenUI : MonoBehaviour
{
    [SerializeField]
    private Text txtJiFen;

    private Vector3 _startPos = Vector3.zero;
    private Vector3 _endPos = new Vector3(0f, 350f, 0f);

    private void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    private void OnEnable()
    {
    }

    public void Init(int addPoint)
    {
        PlayRandomAudio();
        txtJiFen.text = "+" + addPoint;
        this.txtJiFen.transform.DOLocalMove(_endPos, 1.0f).OnComplete(delegate
        {
            UIManager.Instance.ClosePopupUI(PopupUI.PopupJiFenUI);
            // The reset happens after closing so the next Init starts its tween from zero; since
            // the popup closes only here, Init must be called after each show.
            this.txtJiFen.gameObject.GetComponent<RectTransform>().localPosition = _startPos;
        });
    }

    private void PlayRandomAudio()
    {
        Audio[] audioArr;
        if (UsersManager.Instance.point < 100)
        {
            audioArr = new Audio[]
            {
                Audio.Plusstar1,
                Audio.Plusstar2,
                Audio.Comeon,
            };
        }
        else
        {
            audioArr = new Audio[]
            {
                Audio.Plusstar1,
                Audio.Plusstar2,
                Audio.Comeon
            };
        }
        
        AudioManager.Instance.PlayRandomAudio(audioArr, false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
