// Stand-in for Unity's prefab assets and Instantiate: reads the plain layout files (a JSON tree of objects
// with components and their serialized members, DESIGN §4) and clones object trees as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine;

internal static class Layout
{
    internal static int building;
    internal static readonly Dictionary<string, GameObject> cache = new Dictionary<string, GameObject>();
    static Dictionary<string, Type> types;
    static readonly object Skip = new object();
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
    {
        if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject src = original as GameObject ?? (original as Component).go;
        var map = new Dictionary<Object, Object>();
        GameObject g = Clone(new List<GameObject> { src }, parent, map)[0];
        g.name = src.name + "(Clone)";
        if (position != null) g.transform.position = position.Value;
        if (rotation != null) g.transform.rotation = rotation.Value;
        if (g.activeInHierarchy) Player.Walk(g);
        return (T)map[original];
    }

    // New objects and fresh components first, then the serialized fields, re-pointed through the map. No Awake.
    internal static List<GameObject> Clone(List<GameObject> sources, Transform parent, Dictionary<Object, Object> map)
    {
        List<GameObject> made = sources.ConvertAll(s => Make(s, parent, map));
        foreach (KeyValuePair<Object, Object> p in map)
            if (p.Key is Component c && !(c is Transform)) CopyFields(c, p.Value, map);
        return made;
    }

    static GameObject Make(GameObject s, Transform parent, Dictionary<Object, Object> map)
    {
        var g = new GameObject(s.name) { selfActive = s.selfActive };
        RectTransform t = (RectTransform)g.transform, st = (RectTransform)s.transform;
        if (parent != null)
        {
            Player.roots.Remove(t);
            t.parentT = parent;
            parent.children.Add(t);
        }
        t.pos = st.pos; t.scale = st.scale; t.rot = st.rot; t.euler = st.euler; t.size = st.size; t.piv = st.piv;
        map[s] = g;
        map[st] = t;
        foreach (Component c in s.comps)
            if (!(c is Transform))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = g;
                g.comps.Add(n);
                map[c] = n;
            }
        foreach (Transform ch in s.transform.children) Make(ch.go, t, map);
        return g;
    }

    // Unity's serialized fields: public or [SerializeField], not readonly or [NonSerialized].
    static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
    {
        for (Type t = src.GetType(); t != typeof(Component) && t != typeof(object); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(Fields))
                if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                {
                    object v = Copy(f.GetValue(src), map);
                    if (v != Skip) f.SetValue(dst, v);
                }
    }

    static object Copy(object v, Dictionary<Object, Object> map)
    {
        switch (v)
        {
            // A null field stays null in the clone, whereas Unity's serializer gives a null field
            // of a serializable plain class a new default instance.
            case null: return null;
            case Object o: return map.TryGetValue(o, out Object n) ? n : o;
            // Strings and every struct are handed back as they stand, so an Object reference held
            // inside a struct still points at the source object, whereas Unity re-points
            // references inside serialized structs to the clone.
            case string _: case ValueType _: return v;
            case UnityEventBase e:
                var ne = (UnityEventBase)Activator.CreateInstance(e.GetType(), true);
                ne.calls = e.calls.ConvertAll(c => new UnityEventBase.Call { target = (Object)Copy(c.target, map), method = c.method, args = c.args });
                return ne;
            case Array a:
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                var nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in l) nl.Add(Copy(x, map));
                return nl;
        }
        Type t = v.GetType();
        if (!t.IsDefined(typeof(SerializableAttribute), false) || t.Assembly == typeof(object).Assembly || v is Delegate) return Skip;
        // The copy is made with the value's runtime type, so a field declared as a base class
        // keeps a derived instance, whereas Unity, without SerializeReference, serializes such a
        // field by its declared type.
        object copy = Activator.CreateInstance(t, true);
        CopyFields(v, copy, map);
        return copy;
    }

    internal static GameObject Load(string path)
    {
        if (cache.TryGetValue(path, out GameObject g)) return g;
        string file = Path.Combine(Player.AssetsPath, "Resources", path + ".json");
        return File.Exists(file) ? LoadPrefab(File.ReadAllText(file), Path.GetFileName(path), path) : null;
    }

    // Builds a layout's JSON text into objects outside the scene: a prefab asset, cached under `key` if given;
    // the root is named `name` unless the layout names it.
    internal static GameObject LoadPrefab(string text, string name = "GameObject", string key = null)
    {
        building++;
        try
        {
            JsonElement json = JsonDocument.Parse(text).RootElement;
            var nodes = new List<(GameObject, JsonElement)>();
            GameObject root = Node(json, null, nodes);
            if (!json.TryGetProperty("name", out _)) root.name = name;
            if (key != null) cache[key] = root;
            var members = new List<(Component, JsonElement)>();
            foreach ((GameObject g, JsonElement j) in nodes)
                if (j.TryGetProperty("components", out JsonElement cs))
                    foreach (JsonProperty p in cs.EnumerateObject()) members.Add((g.AddComponent(FindType(p.Name)), p.Value));
            foreach ((Component c, JsonElement j) in members)
                foreach (JsonProperty p in j.EnumerateObject()) Set(c, p.Name, p.Value, root);
            return root;
        }
        catch (Exception e)
        {
            if (key != null) cache.Remove(key);
            if (e is InvalidDataException) throw;
            throw new InvalidDataException($"Layout {name}: {e.Message}", e);
        }
        finally { building--; }
    }

    static GameObject Node(JsonElement j, Transform parent, List<(GameObject, JsonElement)> nodes)
    {
        var g = new GameObject(j.TryGetProperty("name", out JsonElement n) ? n.GetString() : "GameObject");
        var t = (RectTransform)g.transform;
        if (parent != null) t.SetParent(parent, false);
        if (j.TryGetProperty("active", out JsonElement a)) g.selfActive = a.GetBoolean();
        if (j.TryGetProperty("size", out JsonElement s)) t.size = (Vector2)Value(s, typeof(Vector2), null, g);
        if (j.TryGetProperty("position", out JsonElement p)) t.pos = (Vector3)Value(p, typeof(Vector3), null, g);
        nodes.Add((g, j));
        if (j.TryGetProperty("children", out JsonElement cs))
            foreach (JsonElement c in cs.EnumerateArray()) Node(c, t, nodes);
        return g;
    }

    static Type FindType(string name)
    {
        if (types == null || !types.ContainsKey(name))
        {
            types = new Dictionary<string, Type>();
            try { Assembly.Load("Assembly-CSharp"); } catch (IOException) { }
            string stubs = typeof(Component).Assembly.GetName().Name;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                if (a == typeof(Component).Assembly || a.GetReferencedAssemblies().Any(r => r.Name == stubs))
                    foreach (Type t in a.GetTypes())
                        if (typeof(Component).IsAssignableFrom(t)) types.TryAdd(t.Name, t);
        }
        return types.TryGetValue(name, out Type r) ? r : throw new InvalidOperationException("no component type " + name);
    }

    static void Set(Component c, string member, JsonElement v, GameObject root)
    {
        Type type = c.GetType();
        for (Type t = type; t != null; t = t.BaseType)
            if (t.GetField(member, Fields) is FieldInfo f)
            {
                f.SetValue(c, Value(v, f.FieldType, f.GetValue(c), root));
                return;
            }
        PropertyInfo p = type.GetProperty(member, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (p == null || !p.CanWrite) throw new InvalidOperationException($"{type.Name} has no member {member}");
        p.SetValue(c, Value(v, p.PropertyType, p.GetValue(c), root));
    }

    static GameObject Find(GameObject root, string path) =>
        (path.StartsWith("@") ? Load(path.Substring(1)) : path == "" ? root : root.transform.Find(path)?.go)
        ?? throw new InvalidOperationException("no object " + path);

    static object Value(JsonElement v, Type type, object current, GameObject root)
    {
        if (typeof(UnityEventBase).IsAssignableFrom(type))
        {
            var e = (UnityEventBase)(current ?? Activator.CreateInstance(type, true));
            foreach (JsonElement l in v.EnumerateArray()) e.calls.Add(Listener(l, root));
            return e;
        }
        if (v.ValueKind == JsonValueKind.Null) return null;
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            GameObject g = Find(root, v.GetString());
            return type == typeof(GameObject) ? g : g.GetComponent(type) ?? throw new InvalidOperationException($"{v.GetString()} has no {type.Name}");
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            Object o = Resources.Load(v.GetString(), type);
            if (o == null) Debug.LogWarning($"Layout {root.name}: no {type.Name} at Resources/{v.GetString()}");
            return o;
        }
        if (type.IsArray)
        {
            JsonElement[] items = v.EnumerateArray().ToArray();
            Array a = Array.CreateInstance(type.GetElementType(), items.Length);
            for (int i = 0; i < items.Length; i++) a.SetValue(Value(items[i], type.GetElementType(), null, root), i);
            return a;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var l = (IList)Activator.CreateInstance(type);
            foreach (JsonElement x in v.EnumerateArray()) l.Add(Value(x, type.GetGenericArguments()[0], null, root));
            return l;
        }
        if (type.IsEnum) return Enum.Parse(type, v.GetString());
        if (type == typeof(string)) return v.GetString();
        if (type == typeof(bool)) return v.GetBoolean();
        if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type);
        // Vector2, Vector3 or Color from [x, y, z] / [r, g, b, a].
        float[] f = v.EnumerateArray().Select(x => x.GetSingle()).ToArray();
        float F(int i, float d) => i < f.Length ? f[i] : d;
        return type == typeof(Vector2) ? new Vector2(F(0, 0), F(1, 0))
            : type == typeof(Vector3) ? new Vector3(F(0, 0), F(1, 0), F(2, 0))
            : (object)new Color(F(0, 0), F(1, 0), F(2, 0), F(3, 1));
    }

    // {"target": path, "component": type name (omitted: the GameObject), "method": name, "arg": value (optional)}
    static UnityEventBase.Call Listener(JsonElement l, GameObject root)
    {
        GameObject g = Find(root, l.GetProperty("target").GetString());
        Object target = l.TryGetProperty("component", out JsonElement cn) ? g.GetComponent(FindType(cn.GetString())) : g;
        string name = l.GetProperty("method").GetString();
        MethodInfo m = (target ? Player.Method(target.GetType(), name) : null)
            ?? throw new InvalidOperationException($"no method {name} on {l.GetProperty("target").GetString()}");
        ParameterInfo[] ps = m.GetParameters();
        object arg = ps.Length == 1 && l.TryGetProperty("arg", out JsonElement a) ? Value(a, ps[0].ParameterType, null, root) : null;
        return new UnityEventBase.Call { target = target, method = m, args = ps.Length == 0 ? null : new[] { arg } };
    }
}
