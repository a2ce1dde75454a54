/*
 * Gates an action behind a multiplication question. On enable it sends an event to pause video,
 * plays a prompt sound and asks a 1-to-9 times 1-to-9 question, putting the product on one random
 * button among random distractors. Enabling also starts a resource re-download and a point query.
 * A right pick closes the popup half a second later and, if the static needShowSettingUI flag is
 * set, clears it and opens the settings UI. A wrong pick makes a new question, and closing stops
 * the sound and resumes video.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class PopupParentalVerification : MonoBehaviour
{
    [SerializeField]
    private Button btnClose;
    [SerializeField]
    private Text txtQuestion;
    [SerializeField]
    private Text txtAnswer;
    [SerializeField]
    private Button[] btnAnswerList;

    private int num1;
    private int num2;
    private int answer;

    /// <summary>
    /// Array index of the button that holds the product; it is compared with the number parsed from
    /// the clicked button's name.
    /// </summary>
    private int correctIndex;


    public static bool needShowSettingUI;

    void Awake()
    {

        btnClose.onClick.AddListener(OnBtnCloseClick);

        for (int i = 0; i < btnAnswerList.Length; i++)
        {
            GameObject btn = btnAnswerList[i].gameObject;
            btnAnswerList[i].onClick.AddListener(delegate
            {
                OnBtnAnswerClick(btn);
            });
        }

    }

    void Start()
    {

    }

    void OnEnable()
    {
        EventManager.SendEvent(EventSignal.PausePlayVideo );
        AudioManager.Instance.PlayAudio(Audio.Bamaajies);

        GenerateQuestion();

        ResourceManager.Instance.StartReDownLoad();

        UsersManager.Instance.QueryPoint();
    }


    void Update()
    {

    }


    /// <summary>
    /// 生成随机题目.
    /// </summary>
    private void GenerateQuestion()
    {
        //生成答案
        correctIndex = Random.Range(0, btnAnswerList.Length);

        //随机题目,乘法口诀表　1-9
        num1 = Random.Range(1, 10);
        // Random.Range with ints excludes the upper bound, so both factors are 1 to 9; for example
        // 7 x 8 gives 56.
        num2 = Random.Range(1, 10);

        //显示题目
        answer = num1 * num2;
        txtQuestion.text = num1 + " x " + num2 + " = ";

        //显示随机答案,1个正确的。
        txtAnswer.text = string.Empty;
        for (int i = 0; i < btnAnswerList.Length; i++)
        {
            // Distractors are 1 to 99 and never the answer. The duplicate check reads the texts
            // already on the buttons, so every button text must parse as an integer, and there must
            // be fewer than 98 buttons or the retry loop cannot end.
            int cAnswer = Random.Range(1,100);
            while (CheckHasDuplicate(cAnswer) || cAnswer == answer)
            {
                cAnswer = Random.Range(1,100);
            }

            var txtNum = btnAnswerList[i].gameObject.GetComponentInChildren<Text>();

            txtNum.text = cAnswer.ToString();
            // The correct button is overwritten with the product after its distractor is drawn, so
            // the product appears on exactly one button.
            if (i == correctIndex)
            {
                txtNum.text = answer.ToString();
            }

        }
    }

    /// <summary>
    /// 检查答案是否有重复。
    /// </summary>
    /// <param name="num"></param>
    /// <returns></returns>
    private bool CheckHasDuplicate(int num)
    {
        for (int i = 0; i < btnAnswerList.Length; i++)
        {
            var txtNum = btnAnswerList[i].gameObject.GetComponentInChildren<Text>();
            // Buttons not yet rewritten still show numbers from the previous question, so a new
            // distractor avoids those numbers too.
            int cAnswer = int.Parse(txtNum.text);
            if (cAnswer == num)
            {
                return true;
            }
        }

        return false;
    }


    private void OnBtnCloseClick()
    {
        AudioManager.Instance.StopAudio(Audio.Bamaajies);
        EventManager.SendEvent(EventSignal.ContinuePlayVideo);

        UIManager.Instance.ClosePopupUI(PopupUI.PopupParentalVerification);
    }

    private void OnBtnAnswerClick(GameObject go)
    {
        //btn_0 ==> [0]
        var arr = go.name.Split('_');

        // The part after the first underscore must equal the button's array index: clicking btn_2
        // when correctIndex is 2 counts as correct.
        int index = int.Parse(arr[1]);

        //显示选择的答案.
        txtAnswer.text = go.GetComponentInChildren<Text>().text;

        //选择正确
        if (index == correctIndex)
        {
            // The delay runs on GlobalBehaviour's instance rather than this component, so it does
            // not depend on this popup staying active.
            GlobalBehaviour.Instance.StartCoroutine(delayShowSettingUI());
        }
        //选择错误，从新生成.
        else
        {
            GenerateQuestion();
        }

    }

    private IEnumerator delayShowSettingUI()
    {
        yield return new WaitForSeconds(0.5f);
        OnBtnCloseClick();
        // The flag is used only once: it is cleared before the settings UI opens.
        if (needShowSettingUI)
        {
            needShowSettingUI = false;
            UIManager.Instance.ShowUI(UIMenu.SettingUI);
        }

    }


}
