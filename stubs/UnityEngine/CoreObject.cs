// Stand-in for Unity's UnityEngine.Object, GameObject, Component and Behaviour: a scene graph of named
// objects holding components, with activation, lookup, messages, Instantiate and Destroy (end of frame).
using System;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;
    string _name;
    public virtual string name { get => _name; set => _name = value; }
    static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
    public static implicit operator bool(Object o) => !Dead(o);
    public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);
    public override bool Equals(object o) => o is Object u ? this == u : o == null && destroyed;
    public override int GetHashCode() => base.GetHashCode();
    public override string ToString() => $"{name} ({GetType().FullName})";

    public static void Destroy(Object obj) { if (obj) Player.destroyQueue.Add(obj); }
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Layout.Instantiate(original, parent, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Layout.Instantiate(original, parent, position, rotation);

    public static T FindObjectOfType<T>() where T : Object
    {
        foreach (GameObject g in Player.All())
        {
            if (g is T t) return t;
            foreach (Component c in g.comps) if (c is T tc) return tc;
        }
        return null;
    }
}

public sealed class GameObject : Object
{
    internal readonly List<Component> comps = new List<Component>();
    internal bool selfActive = true, scene = Layout.building == 0;
    public Transform transform { get; }
    public GameObject gameObject => this;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name)
    {
        this.name = name;
        var t = new RectTransform { go = this };
        comps.Add(t);
        transform = t;
        if (scene) Player.roots.Add(t);
    }

    public bool activeSelf => selfActive;
    public bool activeInHierarchy => selfActive && scene && !destroyed && (transform.parentT == null || transform.parentT.go.activeInHierarchy);

    public void SetActive(bool value)
    {
        if (selfActive == value) return;
        bool was = activeInHierarchy;
        selfActive = value;
        if (was != activeInHierarchy) Player.Walk(this);
    }

    public static GameObject Find(string name) => Player.Search(name, true);

    public T GetComponent<T>()
    {
        foreach (Component c in comps) if (c is T t) return t;
        return default;
    }

    public Component GetComponent(Type type) => comps.Find(type.IsInstanceOfType);

    // Depth first, active objects only.
    public T GetComponentInChildren<T>()
    {
        if (!activeInHierarchy) return default;
        foreach (Component c in comps) if (c is T t) return t;
        foreach (Transform ch in transform.children) if (ch.go.GetComponentInChildren<T>() is T t) return t;
        return default;
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component AddComponent(Type type)
    {
        if (typeof(Transform).IsAssignableFrom(type)) return transform;
        var c = (Component)Activator.CreateInstance(type, true);
        c.go = this;
        comps.Add(c);
        (c as MonoBehaviour)?.Refresh();
        return c;
    }

    public void SendMessage(string methodName, object value = null)
    {
        bool found = false;
        if (activeInHierarchy)
            foreach (Component c in comps.ToArray())
            {
                var m = Player.Method(c.GetType(), methodName);
                if (c is MonoBehaviour && m != null)
                {
                    found = true;
                    Player.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
                }
            }
        if (!found) Debug.LogError($"SendMessage {methodName} has no receiver!");
    }
}

public class Component : Object
{
    internal GameObject go;
    public GameObject gameObject => go;
    public Transform transform => go.transform;
    public override string name { get => go.name; set => go.name = value; }
    public T GetComponent<T>() => go.GetComponent<T>();
}

public class Behaviour : Component
{
    /// <summary>
    /// Unity also requires the behaviour's enabled flag. This stub has no such flag, so only the
    /// object's activity counts.
    /// </summary>
    public bool isActiveAndEnabled => go.activeInHierarchy;
}
