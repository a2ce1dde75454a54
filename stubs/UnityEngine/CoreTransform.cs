// Stand-in for Unity's Transform and RectTransform: the hierarchy (parent, children, sibling order, Find)
// and local / world position, rotation and scale. World positions add the parent's world position and the
// local position scaled by the parent's lossy scale (rotation is not applied to positions).
using System.Collections.Generic;

namespace UnityEngine;

public class Transform : Component
{
    internal Transform parentT;
    internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 pos, scale = Vector3.one, euler;
    internal Quaternion rot = Quaternion.identity;

    internal List<Transform> Siblings => parentT != null ? parentT.children : go.scene ? Player.roots : null;

    public Transform parent { get => parentT; set => SetParent(value, true); }
    public void SetParent(Transform p, bool worldPositionStays)
    {
        if (ReferenceEquals(p, parentT)) return;
        Vector3 wp = position, ws = lossyScale;
        bool was = go.activeInHierarchy;
        Siblings?.Remove(this);
        parentT = p;
        Siblings?.Add(this);
        // With worldPositionStays this stub keeps only the world position and scale; the local
        // rotation is left as it is, so under a rotated parent the world rotation changes, whereas
        // Unity keeps the world rotation as well.
        if (worldPositionStays)
        {
            Vector3 ps = p != null ? p.lossyScale : Vector3.one;
            position = wp;
            scale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
        }
        if (was != go.activeInHierarchy) Player.Walk(go);
    }
    static float Div(float a, float b) => b == 0 ? 0 : a / b;

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];

    public Transform Find(string path)
    {
        Transform t = this;
        foreach (string part in path.Split('/'))
            if ((t = t.children.Find(c => c.name == part)) == null) return null;
        return t;
    }

    public void SetAsLastSibling()
    {
        List<Transform> s = Siblings;
        if (s == null) return;
        s.Remove(this);
        s.Add(this);
    }

    public Vector3 localPosition { get => pos; set => pos = value; }
    public Vector3 localScale { get => scale; set => scale = value; }
    public Vector3 lossyScale => parentT == null ? scale : Vector3.Scale(parentT.lossyScale, scale);
    public Vector3 position
    {
        get => parentT == null ? pos : parentT.position + Vector3.Scale(parentT.lossyScale, pos);
        set
        {
            if (parentT == null) { pos = value; return; }
            Vector3 d = value - parentT.position, s = parentT.lossyScale;
            pos = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }
    }
    public Vector3 localEulerAngles { get => euler; set { euler = value; rot = Quaternion.Euler(value); } }
    public Quaternion rotation
    {
        get => parentT == null ? rot : parentT.rotation * rot;
        set
        {
            Quaternion p = parentT == null ? Quaternion.identity : parentT.rotation;
            rot = new Quaternion(-p.x, -p.y, -p.z, p.w) * value;
            euler = rot.eulerAngles;
        }
    }
}

public sealed class RectTransform : Transform
{
    internal Vector2 size = new Vector2(100, 100), piv = new Vector2(0.5f, 0.5f);
    public Vector2 sizeDelta { get => size; set => size = value; }
    public Vector2 pivot { get => piv; set => piv = value; }
}
