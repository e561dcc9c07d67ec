// Stand-in for DOTween (DG.Tweening): DOMove moves a transform linearly in scaled time, ticked by a hidden behaviour.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tween
    {
        public TweenCallback onComplete;
        public bool autoKill = true;
    }

    public class Tweener : Tween
    {
        internal Transform target;
        internal Vector3 from, to;
        internal float duration, elapsed;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var tweener = new Tweener { target = target, from = target.position, to = endValue, duration = duration };
            TweenRunner.Add(tweener);
            return tweener;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T tween) where T : Tween
        {
            tween.autoKill = true;
            return tween;
        }
    }

    /// <summary>The hidden behaviour that ticks the running tweens each frame.</summary>
    class TweenRunner : MonoBehaviour
    {
        static TweenRunner runner;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static void Add(Tweener tweener)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            runner.tweens.Add(tweener);
        }

        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                // Moves linearly in this stub; DOTween's default ease is OutQuad.
                tween.target.position = Vector3.Lerp(tween.from, tween.to, tween.duration <= 0 ? 1 : tween.elapsed / tween.duration);
                if (tween.elapsed >= tween.duration)
                {
                    // Removed on completion whatever autoKill holds; DOTween keeps a finished
                    // tween whose autoKill is off.
                    tweens.Remove(tween);
                    tween.onComplete?.Invoke();
                }
            }
        }
    }
}
