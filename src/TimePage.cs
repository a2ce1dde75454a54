/*
 * Cool-down time picker. Submitting takes the first toggle that is on, converts that preset to
 * seconds, and lets a typed number of minutes replace it. It then passes the result to
 * GlobalBehaviour.SetCoolDownTime and hides the page.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimePage : MonoBehaviour
{
    [SerializeField]
    private Toggle[] toggleList;
    [SerializeField]
    private InputField inputText;
    [SerializeField]
    private Button btnSubmit;

    private int timeSet;

    private void Awake ()
    {
        btnSubmit.onClick.AddListener(OnBtnSubmitClick);
    }

    // Use this for initialization
    void Start ()
    {
    }
	
    // Update is called once per frame
    void Update ()
    {
    }

    private void OnBtnSubmitClick()
    {
        int index = 0;
        int time = 0;

        // Only the first toggle that is on counts. If none are on, index stays 0.
        for (int i = 0; i < toggleList.Length; i++)
        {
            if (toggleList[i].isOn)
            {
                index = i;
                break;
            }
        }

        // Preset seconds: index 0 gives 0, 1 gives 900, 2 gives 1200 and 3 gives 1800. A fifth or
        // later toggle matches no case, so time stays 0.
        switch (index)
        {
            case 0:
            time = 0;
                break;
            case 1:
                time = 900;
                break;
            case 2:
                time = 1200;
                break;
            case 3:
                time = 1800;
                break;
        }

        // Typed minutes override the preset, e.g. "25" gives 1500 seconds. Non-numeric text
        // leaves the preset.
        if (int.TryParse(inputText.text, out int minutes))
        {
            time = minutes * 60;
        }

        if (timeSet != time)
        {
            timeSet = time;
        }
        GlobalBehaviour.Instance.SetCoolDownTime(timeSet);
        this.gameObject.SetActive(false);
    }
}
