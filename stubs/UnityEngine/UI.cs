// Stand-in for Unity's UnityEngine.UI components: Button, Toggle, ToggleGroup, InputField, Text, Image, RawImage,
// CanvasScaler. Nothing is drawn; each keeps its state in public or [SerializeField] fields under Unity's names.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }

    public class Toggle : MonoBehaviour
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (group != null && isActiveAndEnabled)
                {
                    if (value)
                    {
                        foreach (var t in group.toggles.ToArray())
                            if (t != this) t.isOn = false;
                    }
                    else if (!group.toggles.Exists(t => t.m_IsOn))
                    {
                        // Unchecking the last checked toggle of a group is undone with no event,
                        // as in Unity when the group's allowSwitchOff is false; this stub has no
                        // allowSwitchOff.
                        m_IsOn = true;
                        return;
                    }
                }
                onValueChanged.Invoke(value);
            }
        }

        void OnEnable() { if (group != null) group.toggles.Add(this); }
        void OnDisable() { if (group != null) group.toggles.Remove(this); }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal List<Toggle> toggles = new List<Toggle>();
    }

    public class InputField : MonoBehaviour
    {
        public string text = "";
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public Color color = Color.white;

        public void SetNativeSize()
        {
            if (sprite != null) ((RectTransform)transform).sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MonoBehaviour
    {
        public Texture texture;
    }

    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
