using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI下方的按钮处理类
/// </summary>
public class BottomBar : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
