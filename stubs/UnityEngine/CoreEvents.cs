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
    // A persistent call: a method on a target with its fixed arguments (none, or the one set in the layout).
    internal sealed class Call
    {
        public Object target;
        public MethodInfo method;
        public object[] args;
    }

    internal List<Call> calls = new List<Call>();

    protected void InvokePersistent()
    {
        if (Layout.building > 0) return;
        foreach (Call c in calls.ToArray())
            if (c.target)
                try { c.method.Invoke(c.target, c.args); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }
}

public class UnityEvent : UnityEventBase
{
    readonly List<UnityAction> listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void Invoke()
    {
        InvokePersistent();
        if (Layout.building == 0) foreach (UnityAction a in listeners.ToArray()) a();
    }
}

public class UnityEvent<T0> : UnityEventBase
{
    readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
    public void AddListener(UnityAction<T0> call) => listeners.Add(call);
    public void Invoke(T0 arg0)
    {
        InvokePersistent();
        if (Layout.building == 0) foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
    }
}
