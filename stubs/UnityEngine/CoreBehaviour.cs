// Stand-in for Unity's MonoBehaviour (life cycle messages found by reflection, coroutines, Invoke timers),
// Coroutine and the yield instructions, and the SerializeField / HideInInspector attributes.
using System;
using System.Collections;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    internal bool awoken, onEnabled, started;

    // Brings the Awake / OnEnable / OnDisable state in line with the object's activity.
    internal void Refresh()
    {
        if (!awoken && go.activeInHierarchy)
        {
            awoken = true;
            Player.behaviours.Add(this);
            Player.starts.Add(this);
            Player.Call(this, "Awake");
        }
        bool on = go.activeInHierarchy;
        if (on && !onEnabled)
        {
            onEnabled = true;
            Player.Call(this, "OnEnable");
        }
        else if (!on && onEnabled)
        {
            onEnabled = false;
            Player.Call(this, "OnDisable");
        }
        if (!go.activeInHierarchy) StopAllCoroutines();
    }

    public Coroutine StartCoroutine(IEnumerator routine)
    {
        if (go.activeInHierarchy) return Player.StartCoroutine(this, routine);
        Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
        return null;
    }

    public void StopAllCoroutines()
    {
        foreach (Coroutine c in Player.coroutines) if (c.owner == this) c.done = true;
    }

    public void InvokeRepeating(string methodName, float time, float repeatRate) =>
        Player.timers.Add(new Player.Timer { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate });

    public void CancelInvoke() => Player.timers.RemoveAll(t => t.owner == this);
}

public sealed class Coroutine
{
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal bool done;
    internal object wait;
    internal float until;
    internal int frame;
    internal Coroutine waiter;
}

public sealed class WaitForSeconds
{
    internal float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public sealed class WaitForEndOfFrame { }

public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    /// <summary>
    /// Unity's CustomYieldInstruction.Reset does nothing; this stub throws NotSupportedException.
    /// </summary>
    public virtual void Reset() => throw new NotSupportedException();
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute { }

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute { }
