// Stand-in for Unity's player loop (not a Unity class): the scene's roots, the frame loop on a simulated clock
// of 1/30 s a frame, coroutines, Invoke timers, end-of-frame destroys and a queue of work from other threads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine;

public static class Player
{
    public static string AssetsPath = Path.Combine(AppContext.BaseDirectory, "Assets");
    public static event Action Frame;
    public static bool HasQuit;

    internal sealed class Timer
    {
        public MonoBehaviour owner;
        public string method;
        public float at, repeat;
    }

    internal static readonly List<Transform> roots = new List<Transform>();
    internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>(), starts = new List<MonoBehaviour>();
    internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
    internal static readonly List<Timer> timers = new List<Timer>();
    internal static readonly List<Object> destroyQueue = new List<Object>();
    static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

    // Each child of the file's root becomes a scene root; all are created before any Awake. Returns the first.
    public static GameObject LoadScene(string layoutPath)
    {
        if (!File.Exists(layoutPath)) layoutPath = Path.Combine(AssetsPath, layoutPath.EndsWith(".json") ? layoutPath : layoutPath + ".json");
        GameObject file = Layout.LoadPrefab(File.ReadAllText(layoutPath), Path.GetFileNameWithoutExtension(layoutPath));
        List<GameObject> made = Layout.Clone(file.transform.children.ConvertAll(t => t.go), null, new Dictionary<Object, Object>());
        foreach (GameObject g in made) if (g.activeInHierarchy) Walk(g);
        return made.Count > 0 ? made[0] : null;
    }

    public static void RunFrame()
    {
        Time.frames++;
        while (posted.TryDequeue(out Action a)) Guard(a);
        foreach (MonoBehaviour b in starts.ToArray())
            if (b.destroyed) starts.Remove(b);
            else if (b.isActiveAndEnabled)
            {
                starts.Remove(b);
                b.started = true;
                Call(b, "Start");
            }
        // This loop sends only Update to behaviours, not LateUpdate or FixedUpdate, which Unity
        // also sends each frame.
        foreach (MonoBehaviour b in behaviours.ToArray())
            if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");
        foreach (Coroutine c in coroutines.ToArray())
            if (!c.done && c.frame < Time.frames && !(c.wait is Coroutine || c.wait is WaitForEndOfFrame)
                && (!(c.wait is WaitForSeconds) || Time.time >= c.until)) Advance(c);
        foreach (Timer t in timers.ToArray())
            if (t.owner.destroyed) timers.Remove(t);
            else if (Time.time >= t.at)
            {
                if (t.repeat > 0) t.at += t.repeat;
                else timers.Remove(t);
                Call(t.owner, t.method);
            }
        if (Frame != null) Guard(Frame);
        foreach (Coroutine c in coroutines.ToArray())
            if (!c.done && c.wait is WaitForEndOfFrame) Advance(c);
        coroutines.RemoveAll(c => c.done);
        while (destroyQueue.Count > 0)
        {
            Object o = destroyQueue[0];
            destroyQueue.RemoveAt(0);
            Kill(o);
        }
    }

    public static void RunFor(float seconds)
    {
        for (int n = (int)Math.Ceiling(seconds * 30 - 0.001); n > 0 && !HasQuit; n--) RunFrame();
    }

    public static void Post(Action action) => posted.Enqueue(action);

    public static GameObject FindActive(string nameOrPath) => Search(nameOrPath, false);

    public static void Reset()
    {
        foreach (Transform t in roots.ToArray()) Kill(t.go);
        posted.Clear();
        coroutines.Clear();
        timers.Clear();
        destroyQueue.Clear();
        behaviours.Clear();
        starts.Clear();
        Layout.cache.Clear();
        Resources.cache.Clear();
        Time.frames = 0;
        HasQuit = false;
        PlayerPrefs.Load();
    }

    static void Guard(Action a)
    {
        try { a(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    // Every active scene object, parents before children (in drawing order).
    internal static IEnumerable<GameObject> All()
    {
        var stack = new Stack<Transform>();
        for (int i = roots.Count - 1; i >= 0; i--) stack.Push(roots[i]);
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            if (!t.go.activeInHierarchy) continue;
            yield return t.go;
            for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
        }
    }

    // A path matches by its trailing segments; first or last active match.
    internal static GameObject Search(string path, bool first)
    {
        string[] parts = path.Split('/');
        GameObject found = null;
        foreach (GameObject g in All())
        {
            Transform t = g.transform;
            int i = parts.Length - 1;
            for (; i >= 0 && t != null && t.name == parts[i]; i--) t = t.parentT;
            if (i >= 0) continue;
            if (first) return g;
            found = g;
        }
        return found;
    }

    // Activates or deactivates a subtree after its activity changed: Awake, OnEnable, OnDisable in hierarchy order.
    internal static void Walk(GameObject g)
    {
        foreach (Component c in g.comps.ToArray()) (c as MonoBehaviour)?.Refresh();
        foreach (Transform t in g.transform.children.ToArray()) if (t.go.selfActive) Walk(t.go);
    }

    internal static void Kill(Object o)
    {
        if (o.destroyed) return;
        if (o is GameObject g)
        {
            foreach (Component c in g.comps.ToArray()) if (!(c is Transform)) Kill(c);
            foreach (Transform t in g.transform.children.ToArray()) Kill(t.go);
            g.transform.Siblings?.Remove(g.transform);
            g.transform.destroyed = true;
        }
        else if (o is Component c)
        {
            if (c is MonoBehaviour b)
            {
                if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
                if (b.awoken) Call(b, "OnDestroy");
                b.StopAllCoroutines();
                b.CancelInvoke();
                behaviours.Remove(b);
            }
            if (c is Transform) return;
            c.go.comps.Remove(c);
        }
        o.destroyed = true;
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        var c = new Coroutine { owner = owner, routine = routine };
        coroutines.Add(c);
        Advance(c);
        return c;
    }

    // Runs a coroutine to its next yield and records what it waits for; a finished one resumes its waiter.
    static void Advance(Coroutine c)
    {
        while (!c.done)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); c.done = true; return; }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                if (c.waiter != null && c.waiter.wait == c) Advance(c.waiter);
                return;
            }
            object y = c.routine.Current;
            if (y is IEnumerator sub) y = StartCoroutine(c.owner, sub);
            c.wait = y;
            c.frame = Time.frames;
            if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
            if (!(y is Coroutine s)) return;
            if (!s.done) { s.waiter = c; return; }
        }
    }

    internal static MethodInfo Method(Type type, string name)
    {
        if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
        for (Type t = type; t != null && m == null; t = t.BaseType)
            m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == name);
        return methods[(type, name)] = m;
    }

    internal static void Call(MonoBehaviour b, string name)
    {
        MethodInfo m = Method(b.GetType(), name);
        if (m != null) Call(b, m, null);
        else if (!(name is "Awake" or "OnEnable" or "Start" or "Update" or "OnDisable" or "OnDestroy"))
            Debug.LogError($"Trying to Invoke method: {b.GetType().Name}.{name} couldn't be called.");
    }

    // A message to a component: exceptions are logged, not thrown; an IEnumerator result runs as a coroutine.
    internal static void Call(Component c, MethodInfo m, object[] args)
    {
        try
        {
            if (m.Invoke(c, args) is IEnumerator r && c is MonoBehaviour b) b.StartCoroutine(r);
        }
        catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
    }
}
