// Stand-in for the tweening library the scripts import, not the library: tweens, sequences and
// their timing, written from what the scripts call.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, OutQuad, InOutQuad }
    public enum LoopType { Restart, Incremental }
    public enum RotateMode { Fast }

    public static class DOTween
    {
        public static Sequence Sequence() { return new Sequence(); }

        internal static float Eval(Ease ease, float t)
        {
            t = Math.Min(Math.Max(t, 0f), 1f);
            if (ease == Ease.OutQuad) return -t * (t - 2);
            if (ease == Ease.InOutQuad) return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
            return t;
        }
    }

    // A tween plays one loop of `duration` seconds `loops` times (-1: forever). It does nothing
    // until the manager's next update; a tween appended into a sequence is played by it instead.
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease;
        internal bool paused, killed, owned, fresh = true;
        internal int cycle;     // loops completed
        internal float pos;     // seconds into the current loop
        internal UnityEngine.Object target;
        // Frame times are summed in float (5 x 0.02 < 0.1): times this close count as reached.
        internal const float Eps = 1e-4f;

        internal Tween() { TweenManager.Add(this); }

        internal float Length { get { return duration * Math.Max(loops, 1); } }
        internal float Elapsed { get { return cycle * duration + pos; } }

        // Plays the current loop from `from` to `to` seconds; `fresh` when the loop has just
        // begun; `inc` counts the incremental loops done, in units of the whole change.
        internal abstract void Render(float from, float to, bool fresh, int inc);

        // Back to the start; with `values` the targets go back to their start values too.
        internal void Reset(bool values) { cycle = 0; pos = 0; fresh = true; ResetParts(values); }
        internal virtual void ResetParts(bool values) { }

        // Moves on by dt seconds, loop by loop; true when the last loop is done.
        internal bool Advance(float dt, int inc)
        {
            int n = loops < 0 ? int.MaxValue : Math.Max(loops, 1);
            while (true)
            {
                float to = pos + Math.Max(dt, 0f);
                if (to > duration - Eps) to = duration;
                dt -= to - pos;
                Render(pos, to, fresh, loopType == LoopType.Incremental ? inc + cycle : inc);
                pos = to;
                fresh = false;
                if (killed || to < duration) return false;
                if (cycle + 1 >= n) return true;
                cycle++;
                pos = 0;
                fresh = true;
                ResetParts(loopType != LoopType.Incremental);
                if (duration <= 0) return false;
            }
        }
    }

    // One value on one target: `startup` reads the start value on the first update and returns
    // the setter, which takes the eased progress (1 = the end value, plus incremental loops).
    public class Tweener : Tween
    {
        readonly Func<Action<float>> startup;
        Action<float> apply;

        internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            ease = Ease.OutQuad;
        }

        internal override void Render(float from, float to, bool fresh, int inc)
        {
            if (target == null) throw new TargetGone();
            if (apply == null) apply = startup();
            apply(inc + (duration > 0 ? DOTween.Eval(ease, to / duration) : 1));
        }

        internal override void ResetParts(bool values)
        {
            if (values && apply != null && target != null) apply(0);
        }
    }

    public sealed class Sequence : Tween
    {
        class Part { public float at; public Tween tween; public TweenCallback callback; }
        readonly List<Part> parts = new List<Part>();
        internal float lastAppend;

        internal Sequence() { }

        internal Sequence Add(float at, Tween tween, TweenCallback callback)
        {
            int i = parts.Count;
            while (i > 0 && parts[i - 1].at > at) i--;
            parts.Insert(i, new Part { at = at, tween = tween, callback = callback });
            if (tween != null)
            {
                tween.owned = true;
                duration = Math.Max(duration, at + tween.Length);
            }
            return this;
        }

        internal override void Render(float from, float to, bool fresh, int inc)
        {
            for (int i = 0; i < parts.Count && !killed; i++)
            {
                Part p = parts[i];
                float end = p.at + (p.tween == null ? 0 : p.tween.Length);
                if (to + Eps < p.at || (!fresh && from + Eps >= end)) continue;
                if (p.tween != null) p.tween.Advance(Math.Min(to, end) - p.at - p.tween.Elapsed, inc);
                else
                {
                    try { p.callback(); }
                    catch (Exception e) { UnityEngine.Debug.LogException(e); }
                }
            }
        }

        internal override void ResetParts(bool values)
        {
            for (int i = parts.Count - 1; i >= 0; i--)
                if (parts[i].tween != null) parts[i].tween.Reset(values);
        }
    }
}
