using System;
using UnityEngine;

namespace MiniGame
{
    /// <summary>
    /// Counts down in scaled time and calls the callback once when the time is up; ChangeTime moves
    /// the end.
    /// </summary>
    public class CountDownTimer : MonoBehaviour
    {
        private float timeLeft;
        private Action onTimeUp;

        public void StartTimer(float seconds, Action callback)
        {
            timeLeft = seconds;
            onTimeUp = callback;
        }

        public void ChangeTime(float delta)
        {
            timeLeft += delta;
        }

        void Update()
        {
            if (onTimeUp == null)
                return;
            timeLeft -= Time.deltaTime;
            if (timeLeft > 0)
                return;
            Action callback = onTimeUp;
            onTimeUp = null;
            callback();
        }
    }
}
