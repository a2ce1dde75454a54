// Stand-in for Unity's UnityEngine.Events: UnityAction and UnityEvent with runtime listeners and persistent
// calls (set by the layout loader as Unity's inspector does; kept by Instantiate, runtime listeners are not).
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);

public abstract class UnityEventBase
{
    // A persistent call: a method on a target; with a fixed argument, or the event's own when `dynamic`.
    internal sealed class Call
    {
        public Object target;
        public MethodInfo method;
        public object arg;
        public bool dynamic;
    }

    internal List<Call> calls = new List<Call>();

    protected void InvokePersistent(object eventArg)
    {
        if (Layout.building > 0) return;
        foreach (Call c in calls.ToArray())
            if (c.target)
                try { c.method.Invoke(c.target, c.method.GetParameters().Length == 0 ? null : new[] { c.dynamic ? eventArg : c.arg }); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }
}

public class UnityEvent : UnityEventBase
{
    readonly List<UnityAction> listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void RemoveListener(UnityAction call) => listeners.Remove(call);
    public void RemoveAllListeners() => listeners.Clear();
    public void Invoke()
    {
        InvokePersistent(null);
        if (Layout.building == 0) foreach (UnityAction a in listeners.ToArray()) a();
    }
}

public class UnityEvent<T0> : UnityEventBase
{
    readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
    public void AddListener(UnityAction<T0> call) => listeners.Add(call);
    public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
    public void RemoveAllListeners() => listeners.Clear();
    public void Invoke(T0 arg0)
    {
        InvokePersistent(arg0);
        if (Layout.building == 0) foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
    }
}
