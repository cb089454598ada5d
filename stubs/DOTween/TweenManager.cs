// Stand-in for the tweening library the scripts import, not the library: the manager that plays
// every tween, in creation order, on the engine's frame tick.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    // Thrown when a tween's target was destroyed: the tween is killed without a message.
    internal class TargetGone : Exception { }

    internal static class TweenManager
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.Tick += Update;
                EngineLoop.Resetting += () =>
                {
                    foreach (Tween x in tweens) x.killed = true;
                    tweens.Clear();
                };
            }
            tweens.Add(t);
        }

        // Tweens made during the update (by callbacks) start on the next one.
        static void Update(float dt)
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || t.owned || t.paused) continue;
                try { if (t.Advance(dt, 0)) t.killed = true; }
                catch (TargetGone) { t.killed = true; }
                catch (Exception e) { t.killed = true; Debug.LogException(e); }
            }
            tweens.RemoveAll(t => t.killed || t.owned);
        }
    }
}
