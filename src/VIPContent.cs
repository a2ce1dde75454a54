/*
 * Profile header showing the user's name, avatar and VIP state. OnEnable first resets it to the
 * non-VIP look, then every frame Update re-reads UsersManager's user and sets the VIP icons and
 * expiry date. SetUserInfo downloads the avatar once and caches it as a sprite until ClearUserInfo
 * restores the default texture.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VIPContent : MonoBehaviour
{
    [SerializeField]
    private Image headImage;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private GameObject vipHeadIcon;

    [SerializeField]
    private GameObject vipTitleIcon;

    [SerializeField]
    private Text txtVipExpireDate;

    private Sprite headIcon;

    // Use this for initialization
    void Start ()
    {
    }

    private void OnEnable()
    {
        // Shows the non-VIP look until the next Update reads the real state, which is also what
        // remains while no user is loaded.
        CheckVipInfo(false);
    }

    // Update is called once per frame
    void Update ()
    {
        // With no user loaded, the VIP display keeps whatever it last showed.
        if (UsersManager.Instance.userVo != null)
        {
            CheckVipInfo(UsersManager.Instance.userVo.isVip);
        }
    }

    public void SetUserInfo(string headUrl, string userName)
    {
        nameText.text = userName;
        // A cached sprite is reused even when headUrl differs; only ClearUserInfo forces a new
        // download.
        if (headIcon == null)
        {
            StartCoroutine(LoadUserHeadImage(headUrl));
        }
        else
        {
            headImage.sprite = headIcon;
        }
    }

    public void ClearUserInfo()
    {
        nameText.text = string.Empty;
        vipHeadIcon.SetActive(false);
        vipTitleIcon.SetActive(false);
        txtVipExpireDate.text = string.Empty;
        // Forget the cached avatar, so the next user's picture is downloaded.
        headIcon = null;
        headImage.sprite = Resources.Load<Sprite>("Texture/settingUI/touxiang");
    }

    private IEnumerator LoadUserHeadImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        // A failed download caches nothing, so the next SetUserInfo tries again.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }
        Texture2D tex2d = www.texture;
        // The rect covers the whole texture, and pivot (0,0) is the sprite's bottom-left corner.
        headIcon = Sprite.Create(tex2d, new Rect(0, 0, tex2d.width, tex2d.height), new Vector2(0, 0));
        headImage.sprite = headIcon;
        www.Dispose();
        www = null;
    }

    private void CheckVipInfo(bool isVip)
    {
        vipHeadIcon.SetActive(isVip);
        vipTitleIcon.SetActive(isVip);
        if (isVip)
        {
            // expireTimeStamp is a Unix timestamp. It is shown after the fixed label as a
            // year-month-day date.
            DateTime date = Utils.UnixTimeStampToDateTime(UsersManager.Instance.userVo.expireTimeStamp);
            string dateStr = date.ToString("yyyy-MM-dd");
            txtVipExpireDate.text = "到期时间:"+dateStr;
        }
        else
        {
            txtVipExpireDate.text = string.Empty;
        }
    }
}
