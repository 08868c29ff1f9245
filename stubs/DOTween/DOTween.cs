// Stand-in for DOTween: linear tweens of a Transform, looped or chained by OnComplete, stepped by
// the engine stand-in each frame; a tween of a destroyed transform stops.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear
    }

    public enum LoopType
    {
        Restart
    }

    public enum RotateMode
    {
        FastBeyond360
    }

    public class Tweener
    {
        static List<Tweener> all = new();
        Transform target;
        Vector3 from, to;
        float duration, elapsed;
        int loops = 1;
        Action<Vector3> apply;
        Action done;

        internal Tweener(Transform target, Vector3 from, Vector3 to, float duration, Action<Vector3> apply)
        {
            this.target = target;
            this.from = from;
            this.to = to;
            this.duration = duration;
            this.apply = apply;
            all.Add(this);
        }

        /// <summary>
        /// The ease is ignored and every tween runs linear, while DOTween's default ease is
        /// OutQuad.
        /// </summary>
        public Tweener SetEase(Ease ease) => this;

        // loops -1 repeats for ever; each loop starts again from the start value.
        public Tweener SetLoops(int loops, LoopType loopType)
        {
            this.loops = loops;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            done = action;
            return this;
        }

        internal static void UpdateAll(float dt)
        {
            foreach (var t in all.ToList())
            {
                if (t.target == null)
                {
                    all.Remove(t);
                    continue;
                }
                t.elapsed += dt;
                if (t.elapsed >= t.duration && t.loops != 1)
                {
                    t.elapsed -= t.duration;
                    t.loops -= t.loops > 0 ? 1 : 0;
                }
                float k = Math.Min(t.elapsed / t.duration, 1);
                t.apply(t.from + (t.to - t.from) * k);
                if (k == 1)
                {
                    all.Remove(t);
                    t.done?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration) =>
            new Tweener(t, t.position, endValue, duration, v => t.position = v);

        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode) =>
            new Tweener(t, t.localEulerAngles, endValue, duration, v => t.localEulerAngles = v);
    }
}
