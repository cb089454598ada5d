// Stand-in for the tweening library the scripts import, not the library: the builder, control
// and shortcut extension methods the scripts call.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static Sequence Append(this Sequence s, Tween t) { s.lastAppend = s.duration; return s.Add(s.duration, t, null); }
        public static Sequence Join(this Sequence s, Tween t) { return s.Add(s.lastAppend, t, null); }
        public static Sequence AppendInterval(this Sequence s, float interval) { s.duration += interval; return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { return s.Add(s.duration, null, callback); }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    // All of these accept null and do nothing on a killed or finished tween.
    public static class TweenExtensions
    {
        public static void Kill(this Tween t) { if (t != null) t.killed = true; }
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.paused = true; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.paused = false; return t; }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1)
        {
            if (t == null || t.killed) return;
            t.paused = false;
            // includeDelay and changeDelayTo are ignored in this stub, unlike DOTween, which
            // applies them to the tween's delay.
            try { t.Reset(true); }
            catch (TargetGone) { t.killed = true; }
        }
    }

    public static class ShortcutExtensions
    {
        static Tweener To(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            return new Tweener(target, duration, startup);
        }

        // Relative and additive: each update adds what the progress moved since the last one.
        static Tweener By(Transform t, float duration, Vector3 by, Action<Vector3> add)
        {
            return To(t, duration, () => { float last = 0; return p => { add(by * (p - last)); last = p; }; });
        }

        // Per axis, the shortest way from a to b in degrees.
        static Vector3 Turn(Vector3 a, Vector3 b)
        {
            Func<float, float, float> d = (x, y) => { float r = (y - x) % 360; return r > 180 ? r - 360 : r < -180 ? r + 360 : r; };
            return new Vector3(d(a.x, b.x), d(a.y, b.y), d(a.z, b.z));
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return To(t, duration, () => { Vector3 s = t.localScale; return p => t.localScale = s + (endValue - s) * p; });
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            // snapping is ignored in this stub, whereas DOTween rounds the values to whole numbers
            // when it is true.
            return To(t, duration, () => { Vector3 s = t.localPosition; return p => t.localPosition = s + (endValue - s) * p; });
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return To(t, duration, () =>
            {
                float s = t.localPosition.x;
                return p => { Vector3 v = t.localPosition; v.x = s + (endValue - s) * p; t.localPosition = v; };
            });
        }

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            // The RotateMode is ignored, so every mode turns the shortest way per axis, unlike
            // DOTween, where FastBeyond360 and the other modes can turn further.
            return To(t, duration, () => { Vector3 s = t.localEulerAngles, d = Turn(s, endValue); return p => t.localEulerAngles = s + d * p; });
        }

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return To(t, duration, () => { Vector3 s = t.rotation.eulerAngles, d = Turn(s, endValue); return p => t.rotation = Quaternion.Euler(s + d * p); });
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform t, Vector3 byValue, float duration, bool snapping = false)
        {
            return By(t, duration, byValue, v => t.localPosition += v);
        }

        public static Tweener DOBlendableRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return By(t, duration, byValue, v => t.rotation = Quaternion.Euler(t.rotation.eulerAngles + v));
        }

        public static Tweener DOBlendableLocalRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return By(t, duration, byValue, v => t.localEulerAngles += v);
        }

        // Random offsets around the start position, shrinking when fadeOut; ends at the start.
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // vibrato, randomness and snapping are ignored, and a new random offset is drawn on
            // every update, unlike DOTween, which shakes a number of times set by vibrato.
            return To(t, duration, () =>
            {
                Vector3 s = t.localPosition;
                return p =>
                {
                    float k = p <= 0 || p >= 1 ? 0 : fadeOut ? 1 - p : 1;
                    t.localPosition = s + new Vector3(UnityEngine.Random.Range(-1f, 1f) * strength.x,
                        UnityEngine.Random.Range(-1f, 1f) * strength.y, UnityEngine.Random.Range(-1f, 1f) * strength.z) * k;
                };
            });
        }

        // Alpha only: the colour's other channels are read on every update.
        public static Tweener DOFade(this Graphic g, float endValue, float duration)
        {
            return To(g, duration, () =>
            {
                float s = g.color.a;
                return p => { Color c = g.color; c.a = s + (endValue - s) * p; g.color = c; };
            });
        }

        public static Tweener DOColor(this Graphic g, Color endValue, float duration)
        {
            return To(g, duration, () =>
            {
                Color s = g.color;
                return p => g.color = new Color(s.r + (endValue.r - s.r) * p, s.g + (endValue.g - s.g) * p,
                    s.b + (endValue.b - s.b) * p, s.a + (endValue.a - s.a) * p);
            });
        }

        // Plays the paused tweens of this target; returns how many.
        public static int DOPlay(this Component target)
        {
            int n = 0;
            foreach (Tween t in TweenManager.tweens)
                if (!t.killed && t.paused && ReferenceEquals(t.target, target)) { t.paused = false; n++; }
            return n;
        }
    }
}
