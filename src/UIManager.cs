/*
 * Builds and switches the app's screens and popups, all parented under the scene object named
 * Canvas and keyed by their enum names. InitUI must run first: it creates both dictionaries and
 * one inactive instance of every UIMenu screen. Screens are exclusive, so showing one hides the
 * rest, while popups are loaded on first use, cached, and reused or destroyed on close.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager
{
    private static UIManager s_pInstance = null;
    public static UIManager Instance
    {
        get
        {
            if (s_pInstance == null)
            {
                // A plain class created on first access, not a scene component.
                s_pInstance = new UIManager();
            }
            return s_pInstance;
        }
    }

    private Dictionary<string, GameObject> _uiList;
    private Dictionary<string, GameObject> _popupList;

    public void InitUI()
    {
        _uiList = new Dictionary<string, GameObject>();
        _popupList = new Dictionary<string, GameObject>();
        Transform root = GameObject.Find("Canvas").transform;
        foreach(UIMenu ui in System.Enum.GetValues(typeof(UIMenu)))
        {
            string uiName = ui.ToString();
            // The prefab path comes from the enum name, for example UIMenu.SettingUI loads
            // Prefabs/UI/SettingUI.
            GameObject prefab = Resources.Load<GameObject>("Prefabs/UI/" + uiName);
            GameObject go = GameObject.Instantiate(prefab, root);
            go.SetActive(false);
            _uiList.Add(uiName, go);
        }
    }

    public void ShowUI(UIMenu ui)
    {
        // Audio is stopped and every screen hidden before the requested one is shown.
        AudioManager.Instance.StopAllAudio();
        HideAllUI();
        _uiList[ui.ToString()].SetActive(true);
    }

    public void HideUI(UIMenu ui)
    {
        _uiList[ui.ToString()].SetActive(false);
    }

    public GameObject GetUI(UIMenu ui)
    {
        return _uiList[ui.ToString()];
    }

    public void HideAllUI()
    {
        foreach(var go in _uiList)
        {
            go.Value.SetActive(false);
        }
    }

    public GameObject ShowPopupUI(PopupUI popup)
    {
        string uiName = popup.ToString();

        if (_popupList.ContainsKey(uiName))
        {
            _popupList[uiName].SetActive(true);
            // A cached popup is moved to the last sibling so it draws above the other Canvas
            // children.
            _popupList[uiName].transform.SetAsLastSibling();
            return _popupList[uiName];
        }
        Transform root = GameObject.Find("Canvas").transform;
        GameObject prefab = Resources.Load<GameObject>("Prefabs/PopupUI/" + uiName);
        GameObject go = GameObject.Instantiate(prefab, root);
        _popupList.Add(uiName, go);

        return go;
    }

    public bool IsPopupShowing()
    {
        foreach(var go in _popupList)
        {
            // Returns true if any cached popup is active.
            if (go.Value.activeSelf)
                return true;
        }
        return false;
    }

    public void ClosePopupUI(PopupUI popup, bool needDestroy = false)
    {
        string uiName = popup.ToString();

        if (_popupList.ContainsKey(uiName))
        {
            _popupList[uiName].SetActive(false);
        }

        // Destroying also removes the cache entry, so the next ShowPopupUI loads a fresh instance
        // from the prefab.
        if (needDestroy && _popupList.ContainsKey(uiName))
        {
            Object.Destroy(_popupList[uiName]);
            _popupList.Remove(uiName);
        }
    }

    public void ShowPopupMessage(string message)
    {
        // The message popup is cached, so a second message reuses the same instance and replaces
        // its text.
        GameObject popup = ShowPopupUI(PopupUI.PopupMessage);
        PopupMessage messageUI = popup.GetComponent<PopupMessage>();
        messageUI.InitMessage(message);
    }
}
