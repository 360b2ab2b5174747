// Stand-in for the DOTween add-on (not DOTween's code): the tween the game calls, run by the
// stand-in engine's frame loop.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>Moves the transform from where it is to the point over the duration (scaled time).</summary>
        public static void DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.position;
            float elapsed = 0;
            Action tick = null;
            tick = () =>
            {
                elapsed += Time.deltaTime;
                float k = duration > 0 ? elapsed / duration : 1;
                if (target != null)
                {
                    target.position = Vector3.Lerp(from, endValue, k);
                }
                if (target == null || k >= 1)
                {
                    Engine.Tickers.Remove(tick);
                }
            };
            Engine.Tickers.Add(tick);
        }
    }
}
