/*
 * Shows one practice cell. Init clears the cell, then loads a texture from the path that
 * ConstValue builds from the data's id. If a texture comes back, it is shown as a sprite. If not,
 * the data's name is shown as text and the image is hidden. The loading icon is hidden on Awake
 * and again each time the cell is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 描红内容项
/// </summary>
public class CopybookPracticeItem : MonoBehaviour
{
    [SerializeField]
    private GameObject loadingIcon;
    [SerializeField]
    private Text txtWord;
    [SerializeField]
    private Image iconImage;

    private CopybookPracticeData m_CopybookPracticeData;

    void Awake()
    {
        loadingIcon.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDisable()
    {
        loadingIcon.SetActive(false);
    }

    public void Init(CopybookPracticeData copyData)
    {
        // Both fields are cleared first, so a reused cell keeps nothing from its previous data.
        iconImage.sprite = null;
        txtWord.text = string.Empty;
        m_CopybookPracticeData = copyData;
        string path = ConstValue.GetPicturePathById(m_CopybookPracticeData.id);
        Texture2D texture2D = Utils.FileStreamLoadTexture(path);
        if (texture2D != null)
        {
            // The rect covers the whole texture, and the (0.5, 0.5) pivot centres the sprite.
            iconImage.sprite = Sprite.Create(texture2D, new Rect(0.0f, 0.0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f));
            iconImage.gameObject.SetActive(true);
        }
        else
        {
            // With no picture on disk, the name is the fallback.
            txtWord.text = copyData.name;
            iconImage.gameObject.SetActive(false);
        }
    }

    private void IconDownLoadedCallBack()
    {
        loadingIcon.SetActive(false);
        iconImage.sprite = m_CopybookPracticeData.baseLanPictureData.picture;
    }

}
