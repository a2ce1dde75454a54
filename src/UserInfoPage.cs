/*
 * Profile form with a toggle group and nickname and birthday fields. Submitting scans for the
 * first toggle that is on and then hides the page.
 */
using UnityEngine;
using UnityEngine.UI;

public class UserInfoPage : MonoBehaviour
{
    [SerializeField]
    private Button btnSubmit;
    [SerializeField]
    private Toggle[] toggleList;
    [SerializeField]
    private InputField txtNickName;
    [SerializeField]
    private InputField txtBirthday;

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
        // If no toggle is on, index stays 0, the same as choosing the first toggle.
        for (int i = 0; i < toggleList.Length; i++)
        {
            if (toggleList[i].isOn)
            {
                index = i;
                break;
            }
        }

        this.gameObject.SetActive(false);
    }
}
