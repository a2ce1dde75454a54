/*
 * Wires four buttons to click handlers in Awake; each handler body is empty, so a click runs no
 * code of this class.
 */
using UnityEngine;
using UnityEngine.UI;

public class BottomUI : MonoBehaviour
{

    [SerializeField]
    private Button kuailexueButton;
    [SerializeField]
    private Button kaixinwanButton;
    [SerializeField]
    private Button yizhiButton;
    [SerializeField]
    private Button shezhiButton;


    void Awake()
    {
        // Listeners are added only in Awake, which runs once per instance, so enabling the object
        // again adds no duplicate listeners.
        kuailexueButton.onClick.AddListener(onKuaiLeButtonClick);
        kaixinwanButton.onClick.AddListener(onKaiXinButtonClick);
        yizhiButton.onClick.AddListener(onYiZhiButtonClick);
        shezhiButton.onClick.AddListener(onSheZhiButtonClick);


    }

    void Start()
    {

    }

    void Update()
    {

    }

    private void onKuaiLeButtonClick()
    {

    }

    private void onKaiXinButtonClick()
    {
      
    }

    private void onYiZhiButtonClick()
    {
        
    }

    private void onSheZhiButtonClick()
    {
        
    }




}
