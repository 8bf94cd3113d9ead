// Stand-in for DOTween's settings, control and shortcut extensions (DG.Tweening): each shortcut
// tweens the component property it names (Transform, RectTransform, CanvasGroup, Graphic, ScrollRect).
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.customEase = null; return t; }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { t.overshoot = overshoot; return t.SetEase(ease); }
        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween { t.customEase = customEase; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween => t.SetLoops(loops, LoopType.Restart);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        /// <summary>
        /// A target that is not a UnityEngine.Object is dropped here (hasTarget stays false), so it
        /// neither stops the tween when gone nor matches DOKill. DOTween keeps any object as a
        /// target.
        /// </summary>
        public static T SetTarget<T>(this T t, object target) where T : Tween { t.target = target as UnityEngine.Object; t.hasTarget = t.target is object; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetRelative<T>(this T t) where T : Tween { if (t is Tweener tw) tw.relative = true; return t; }
        // As DOTween does, the target jumps to the given value at once and tweens back to where it was.
        public static T From<T>(this T t) where T : Tweener { t.isFrom = true; t.apply = null; t.Startup(); t.apply(0f); return t; }

        public static Sequence Append(this Sequence s, Tween t) => s.Add(s.duration, t, null);
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) => s.Add(atPosition, t, null);
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) => s.Add(s.duration, null, callback);
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) => s.Add(atPosition, null, callback);
        public static Sequence PrependCallback(this Sequence s, TweenCallback callback) => s.Add(0f, null, callback, true);
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            foreach (var it in s.items) it.at += interval;
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.playing = !t.killed; return t; }
        public static void PlayForward(this Tween t) { t.backwards = false; t.playing = !t.killed; }
        public static void SmoothRewind(this Tween t) { t.backwards = true; t.playing = !t.killed; }
        public static bool IsActive(this Tween t) => !t.killed;
        public static void Kill(this Tween t, bool complete = false) => DOTween.Kill(t, complete);
        /// <summary>
        /// includeDelay is ignored, since tweens in this stub have no delay.
        /// </summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t.killed) return;
            bool m = DOTween.muted;
            DOTween.muted = true;
            if (t is Sequence s) s.Rewind();
            t.Goto(0f);
            DOTween.muted = m;
            t.backwards = false;
            t.playing = true;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// Always returns 0, where DOTween returns the number of tweens it killed.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false) { DOTween.KillTarget(target, complete); return 0; }

        static Tweener Axis(Transform t, bool local, int axis, float end, float d) => DOTween.To(t,
            () => { Vector3 v = local ? t.localPosition : t.position; return axis == 0 ? v.x : v.y; },
            x => { Vector3 v = local ? t.localPosition : t.position; if (axis == 0) v.x = x; else v.y = x; if (local) t.localPosition = v; else t.position = v; },
            end, d);
        /// <summary>
        /// snapping is ignored here and in the other shortcuts that take it, so values are never
        /// rounded to whole numbers as DOTween does when snapping is true.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => DOTween.To(t, () => t.position, v => t.position = v, endValue, duration);
        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, false, 0, endValue, duration);
        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, false, 1, endValue, duration);
        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false) => DOTween.To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);
        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, true, 0, endValue, duration);
        public static Tweener DOLocalMoveY(this Transform t, float endValue, float duration, bool snapping = false) => Axis(t, true, 1, endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) => DOTween.To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        public static Tweener DOScale(this Transform t, float endValue, float duration) => t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static Tweener DOScaleX(this Transform t, float endValue, float duration)
            => DOTween.To(t, () => t.localScale.x, x => { Vector3 v = t.localScale; v.x = x; t.localScale = v; }, endValue, duration);
        public static Tweener DOScaleY(this Transform t, float endValue, float duration)
            => DOTween.To(t, () => t.localScale.y, y => { Vector3 v = t.localScale; v.y = y; t.localScale = v; }, endValue, duration);
        // Blendable: adds its own change each update, so other scale tweens on the target still apply.
        public static Tweener DOBlendableScaleBy(this Transform t, Vector3 byValue, float duration)
        {
            Vector3 done = Vector3.zero;
            return DOTween.To(t, () => Vector3.zero, v => { t.localScale = t.localScale + (v - done); done = v; }, byValue, duration);
        }

        static Tweener Rotate(Transform t, bool local, Vector3 endValue, float duration, RotateMode mode) => DOTween.Make(t,
            () => local ? t.localEulerAngles : t.eulerAngles,
            v => { Quaternion q = Quaternion.Euler(v.x, v.y, v.z); if (local) t.localRotation = q; else t.rotation = q; },
            endValue, duration,
            (s, e, p) => mode == RotateMode.Fast ? new Vector3(s.x + Delta(s.x, e.x) * p, s.y + Delta(s.y, e.y) * p, s.z + Delta(s.z, e.z) * p) : s + (e - s) * p,
            (a, b) => a + b);
        static float Delta(float a, float b) { float d = ((b - a) % 360f + 540f) % 360f - 180f; return d; }
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, false, endValue, duration, mode);
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Rotate(t, true, endValue, duration, mode);

        // Catmull-Rom through the current position and the waypoints; ends exactly on the last one.
        public static Tweener DOPath(this Transform t, Vector3[] path, float duration, PathType pathType = PathType.CatmullRom, PathMode pathMode = PathMode.Sidescroller2D, int resolution = 10)
        {
            // pathType, pathMode and resolution are ignored: the curve is always Catmull-Rom, and
            // it is evaluated directly rather than sampled at the given resolution as in DOTween.
            var tw = DOTween.To(t, () => 0f, x => { }, 1f, duration);
            tw.setup = () =>
            {
                var pts = new Vector3[path.Length + 1];
                pts[0] = t.position;
                Array.Copy(path, 0, pts, 1, path.Length);
                return p =>
                {
                    int n = pts.Length - 1;
                    if (n == 0) { t.position = pts[0]; return; }
                    float f = Math.Max(0f, Math.Min(1f, p)) * n;
                    int i = Math.Min((int)f, n - 1);
                    float u = f - i;
                    Vector3 p0 = pts[Math.Max(i - 1, 0)], p1 = pts[i], p2 = pts[i + 1], p3 = pts[Math.Min(i + 2, n)];
                    t.position = ((p1 * 2f) + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * (u * u) + (p1 * 3f - p0 - p2 * 3f + p3) * (u * u * u)) * 0.5f;
                };
            };
            return tw;
        }
    }

    public static class ShortcutExtensions46
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) => DOTween.To(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        public static Tweener DOFade(this Graphic target, float endValue, float duration) => DOTween.ToAlphaOf(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOColor(this Graphic target, Color endValue, float duration) => DOTween.To(target, () => target.color, c => target.color = c, endValue, duration);
        public static Tweener DOVerticalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.verticalNormalizedPosition, v => target.verticalNormalizedPosition = v, endValue, duration);
        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
        public static Tweener DOAnchorMax(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.anchorMax, v => target.anchorMax = v, endValue, duration);
        public static Tweener DOAnchorMin(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.anchorMin, v => target.anchorMin = v, endValue, duration);
        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => DOTween.To(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
    }
}
