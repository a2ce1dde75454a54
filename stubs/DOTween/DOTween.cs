// Stand-in for DOTween (DG.Tweening): transform tweens moved frame by frame on the player's simulated clock.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Fast exists here, while DOTween also has FastBeyond360, WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode { Fast }

    public static class DOTween
    {
        internal static readonly List<Tween> running = new List<Tween>();

        static DOTween() { Player.Frame += Tick; }

        static void Tick()
        {
            foreach (var t in running.ToArray())
                if (running.Contains(t)) t.Step(Time.deltaTime);
        }

        // complete: each tween jumps to its end and calls back; otherwise they just stop.
        public static void KillAll(bool complete)
        {
            var all = running.ToArray();
            running.Clear();
            if (complete) foreach (var t in all) t.End();
        }
    }

    public class Tween
    {
        internal readonly Transform target;
        readonly Func<Vector3> get;
        readonly Action<Vector3> set;
        readonly float duration;
        readonly Vector3 to;
        readonly bool angles;
        Vector3 from, change;
        float elapsed = -1;
        TweenCallback onComplete;

        internal Tween(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 to, float duration, bool angles = false)
        {
            this.target = target;
            this.get = get;
            this.set = set;
            this.to = to;
            this.duration = duration;
            this.angles = angles;
            DOTween.running.Add(this);
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        // Starts from the value at the first frame (angles turn the short way); eases out (quadratic) as DOTween does by default.
        internal void Step(float dt)
        {
            if (target == null) { DOTween.running.Remove(this); return; }
            if (elapsed < 0)
            {
                elapsed = 0;
                from = get();
                change = to - from;
                if (angles) change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
            }
            elapsed += dt;
            if (elapsed >= duration) { End(); return; }
            float k = elapsed / duration;
            set(from + change * (k * (2 - k)));
        }

        internal void End()
        {
            DOTween.running.Remove(this);
            if (target == null) return;
            set(to);
            onComplete?.Invoke();
        }

        static float Shortest(float degrees) => degrees - 360f * MathF.Round(degrees / 360f);
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMove(this Transform t, Vector3 to, float duration) => new Tween(t, () => t.localPosition, v => t.localPosition = v, to, duration);
        public static Tween DOScale(this Transform t, Vector3 to, float duration) => new Tween(t, () => t.localScale, v => t.localScale = v, to, duration);
        // Stops the transform's tweens where they are, without calling back.
        public static int DOKill(this Transform t) => DOTween.running.RemoveAll(w => w.target == t);
        /// <summary>
        /// mode is ignored: every rotation turns the short way, as RotateMode.Fast does in DOTween.
        /// </summary>
        public static Tween DOLocalRotate(this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast) => new Tween(t, () => t.localEulerAngles, v => t.localEulerAngles = v, to, duration, true);
    }
}
