// Stand-in for DOTween (DG.Tweening): tweens move their values over the engine's virtual time
// (Engine.OnFrame), with easing, loops, From/relative values and callbacks; sequences run their
// tweens and callbacks in timeline order. A tween whose target was destroyed stops.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InOutSine, OutQuad, InOutQuad, OutCubic, InOutCubic, OutQuint, InExpo, OutExpo, InCirc, InBack, OutBack, OutElastic, OutBounce }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360 }
    public enum PathType { CatmullRom }
    public enum PathMode { Sidescroller2D }

    public abstract class Tween
    {
        internal float duration, pos;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool playing = true, backwards, autoKill = true, killed, complete;
        internal Ease ease = Ease.OutQuad;
        internal EaseFunction customEase;
        internal float overshoot = 1.70158f, period;
        /// <summary>
        /// Only an OnComplete callback is kept; DOTween's other tween callbacks, such as OnStart,
        /// OnUpdate and OnKill, have no counterpart in this stub.
        /// </summary>
        internal TweenCallback onComplete;
        internal Sequence parent;
        internal Object target;
        internal bool hasTarget;

        internal float Full => loops < 0 ? float.PositiveInfinity : duration * loops;
        internal bool TargetGone => hasTarget && target == null;

        // Moves to a time within the whole tween (all loops) and fires OnComplete when the end is reached.
        internal void Goto(float to)
        {
            to = Math.Max(0f, Math.Min(to, Full));
            float from = pos;
            pos = to;
            Move(from, to);
            if (to >= Full && !complete) { complete = true; DOTween.Call(onComplete); }
            else if (to < Full) complete = false;
        }
        internal abstract void Move(float from, float to);

        internal void Tick(float dt)
        {
            if (TargetGone) { killed = true; return; }
            Goto(backwards ? pos - dt : pos + dt);
            if (!backwards && complete) { if (autoKill) killed = true; else playing = false; }
            else if (backwards && pos <= 0f) playing = false;
        }

        internal float Eval(float t)
        {
            if (customEase != null) return customEase(t * duration, duration, overshoot, period);
            return DOTween.EaseValue(ease, t, overshoot, period);
        }
    }

    public class Tweener : Tween
    {
        internal Func<Action<float>> setup;
        internal Action<float> apply;
        internal bool relative, isFrom;

        internal void Startup() { if (apply == null) apply = setup(); }

        internal override void Move(float from, float to)
        {
            if (TargetGone) return;
            Startup();
            int cycle; float t;
            if (duration <= 0f) { cycle = Math.Max(loops, 1) - 1; t = 1f; }
            else
            {
                cycle = (int)(to / duration);
                t = to / duration - cycle;
                if (cycle > 0 && t <= 0f) { cycle--; t = 1f; }
            }
            float eased = Eval(loopType == LoopType.Yoyo && cycle % 2 == 1 ? 1f - t : t);
            apply(loopType == LoopType.Incremental ? cycle + eased : eased);
        }
    }

    public sealed class Sequence : Tween
    {
        internal sealed class Item { public float at; public Tween tween; public TweenCallback callback; }
        internal readonly List<Item> items = new List<Item>();
        bool startFired;

        internal Sequence() { }

        internal Sequence Add(float at, Tween tween, TweenCallback callback, bool first = false)
        {
            if (tween != null)
            {
                if (tween.parent != null || tween == this) return this;
                tween.parent = this;
                if (tween.loops < 0) tween.loops = 1;
                duration = Math.Max(duration, at + tween.Full);
            }
            else duration = Math.Max(duration, at);
            int i = first ? 0 : items.Count;
            while (i > 0 && items[i - 1].at > at) i--;
            items.Insert(i, new Item { at = at, tween = tween, callback = callback });
            return this;
        }

        internal override void Move(float from, float to)
        {
            if (duration <= 0f) { Run(0f, 0f); return; }
            int c0 = Cycle(from), c1 = Cycle(to);
            if (c1 > c0)
            {
                Run(from - c0 * duration, duration);
                for (int c = c0 + 1; c <= c1; c++) { Rewind(); Run(0f, c < c1 ? duration : to - c * duration); }
            }
            else Run(from - c0 * duration, to - c1 * duration);
        }

        int Cycle(float p) { int c = (int)(p / duration); return c > 0 && p <= c * duration ? c - 1 : c; }

        // Jumps back to the start without firing callbacks (loop restart, Restart).
        internal void Rewind()
        {
            bool m = DOTween.muted;
            DOTween.muted = true;
            for (int i = items.Count - 1; i >= 0; i--) if (items[i].tween != null) items[i].tween.Goto(0f);
            DOTween.muted = m;
            startFired = false;
        }

        void Run(float a, float b)
        {
            if (b >= a)
            {
                foreach (var it in items.ToArray())
                {
                    float end = it.tween != null ? it.at + it.tween.Full : it.at;
                    if (it.callback != null)
                    {
                        if ((a < it.at && it.at <= b) || (it.at == 0f && a == 0f && !startFired)) DOTween.Call(it.callback);
                    }
                    else if (it.at <= b && a <= end) it.tween.Goto(b - it.at);
                }
                if (a == 0f) startFired = true;
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var it = items[i];
                    float end = it.tween != null ? it.at + it.tween.Full : it.at;
                    if (it.callback != null)
                    {
                        if ((b <= it.at && it.at < a) || (it.at == a && a >= duration)) DOTween.Call(it.callback);
                    }
                    else if (b <= end && it.at <= a) it.tween.Goto(b - it.at);
                }
                if (b <= 0f) startFired = false;
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;
        internal static bool muted;

        static void Hook()
        {
            if (hooked) return;
            hooked = true;
            Engine.OnFrame += Update;
            Engine.OnReset += () => tweens.Clear();
        }

        /// <summary>
        /// Each playing top-level tween advances by the engine's frame time as it is. There is no
        /// global or per-tween time scale, as DOTween has.
        /// </summary>
        static void Update(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.killed && t.parent == null && t.playing)
                {
                    try { t.Tick(dt); } catch (Exception e) { Debug.LogException(e); t.killed = true; }   // killed, as DOTween kills a tween whose target is gone
                }
            }
            tweens.RemoveAll(t => t.killed || t.parent != null);
        }

        internal static T Add<T>(T t) where T : Tween { Hook(); tweens.Add(t); return t; }
        internal static void Call(TweenCallback cb)
        {
            if (cb == null || muted) return;
            try { cb(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Kill(Tween t, bool complete)
        {
            if (t.killed || t.parent != null) return;
            if (complete && t.loops >= 0) t.Goto(t.Full);
            t.killed = true;
            tweens.Remove(t);
        }

        public static void Init() => Hook();
        public static Sequence Sequence() => Add(new Sequence());
        /// <summary>
        /// Returns nothing and takes no complete flag, unlike DOTween's KillAll, which can complete
        /// tweens first and returns how many it killed.
        /// </summary>
        public static void KillAll() { foreach (var t in tweens.ToArray()) Kill(t, false); }
        public static void CompleteAll()
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.killed || t.parent != null || t.loops < 0) continue;
                t.Goto(t.Full);
                if (t.autoKill) Kill(t, false); else t.playing = false;
            }
        }

        internal static void KillTarget(Object target, bool complete)
        {
            foreach (var t in tweens.ToArray()) if (t.hasTarget && ReferenceEquals(t.target, target)) Kill(t, complete);
        }

        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
            => ToAlphaOf(null, getter, setter, endValue, duration);
        internal static Tweener ToAlphaOf(Object target, DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
            => To(target, () => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);

        // One tween over any value kind: lerp(start, end, progress) and add(start, by) for SetRelative.
        internal static Tweener Make<T>(Object target, DOGetter<T> get, DOSetter<T> set, T end, float d, Func<T, T, float, T> lerp, Func<T, T, T> add)
        {
            var t = new Tweener { duration = d, target = target, hasTarget = target is object };
            t.setup = () =>
            {
                T s = get(), e = t.relative ? add(s, end) : end;
                if (t.isFrom) (s, e) = (e, s);
                return p => set(lerp(s, e, p));
            };
            return Add(t);
        }

        internal static float L(float a, float b, float p) => a + (b - a) * p;
        internal static Tweener To(Object target, DOGetter<float> get, DOSetter<float> set, float end, float d)
            => Make(target, get, set, end, d, L, (a, b) => a + b);
        internal static Tweener To(Object target, DOGetter<Vector2> get, DOSetter<Vector2> set, Vector2 end, float d)
            => Make(target, get, set, end, d, (a, b, p) => new Vector2(L(a.x, b.x, p), L(a.y, b.y, p)), (a, b) => new Vector2(a.x + b.x, a.y + b.y));
        internal static Tweener To(Object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float d)
            => Make(target, get, set, end, d, (a, b, p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p)), (a, b) => a + b);
        internal static Tweener To(Object target, DOGetter<Color> get, DOSetter<Color> set, Color end, float d)
            => Make(target, get, set, end, d, (a, b, p) => new Color(L(a.r, b.r, p), L(a.g, b.g, p), L(a.b, b.b, p), L(a.a, b.a, p)), (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a));

        internal static float EaseValue(Ease ease, float t, float s, float period)
        {
            const float PI = (float)Math.PI;
            float u = t - 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InOutSine: return -((float)Math.Cos(PI * t) - 1f) / 2f;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
                case Ease.OutCubic: return u * u * u + 1f;
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * u * u * u;
                case Ease.OutQuint: return u * u * u * u * u + 1f;
                case Ease.InExpo: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * u);
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
                case Ease.InCirc: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: return u * u * ((s + 1f) * u + s) + 1f;
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    float p = period > 0f ? period : 0.3f, a = s, off;
                    if (a < 1f) { a = 1f; off = p / 4f; } else off = p / (2f * PI) * (float)Math.Asin(1f / a);
                    return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - off) * (2f * PI) / p) + 1f;
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return -t * (t - 2f); // OutQuad, DOTween's default
            }
        }
    }
}
