// Stand-in for DOTween (DG.Tweening): scale tweens that run on the engine's frame loop.
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Ease has many more values, such as InOutQuad and Elastic; only these four exist
    /// here.
    /// </summary>
    public enum Ease { Linear, InQuad, OutQuad, OutBack }

    public class Tweener
    {
        readonly Transform target;
        readonly Vector3 from, to;
        readonly float duration;
        float elapsed;
        Ease ease = Ease.OutQuad;
        bool killed;

        internal Tweener(Transform target, Vector3 to, float duration)
        {
            this.target = target;
            from = target.localScale;
            this.to = to;
            this.duration = duration;
            Engine.EveryFrame(Tick);
        }

        /// <summary>
        /// DOTween also has SetEase overloads that take an overshoot; here OutBack's overshoot is
        /// always 1.70158.
        /// </summary>
        public Tweener SetEase(Ease ease) { this.ease = ease; return this; }

        public Tweener Play() { return this; }

        public void Kill(bool complete = false)
        {
            if (complete && !killed && target != null) target.localScale = to;
            killed = true;
        }

        bool Tick()
        {
            if (killed || target == null) return false;
            elapsed += Time.deltaTime;
            float t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
            target.localScale = from + (to - from) * Evaluate(ease, t);
            if (t < 1) return true;
            killed = true;
            return false;
        }

        static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    float u = t - 1;
                    return 1 + (s + 1) * u * u * u + s * u * u;
                default: return t;
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, new Vector3(endValue, endValue, endValue), duration);
        }
    }
}
