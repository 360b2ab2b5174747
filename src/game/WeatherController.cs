/*
 * Cycles through the level's weather phases, storing only the phase index and the time spent in
 * it. Current reads the phase list from CLevelConfig on every access. Listeners learn of phase
 * changes through OnWeatherChange and of pausing through the two pause events.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Runs the phases of CLevelConfig.WeatherCycles in turn, from the start of the level timer
    /// (the first click); paused until then.
    /// </summary>
    public class WeatherController : MonoBehaviour
    {
        public WeatherChangeEvent OnWeatherChange = new WeatherChangeEvent();
        public UnityEvent OnPauseTimer = new UnityEvent();
        public UnityEvent OnUnpauseTimer = new UnityEvent();

        /// <summary>
        /// -1 means no phase has begun. Until then ActiveWeather is the default, Day, and the
        /// normalized time is 0.
        /// </summary>
        private int _index = -1;
        private float _time;
        private bool _paused = true;

        public WeatherTypes ActiveWeather { get { return Current == null ? default : Current.Weather; } }
        /// <summary>
        /// 30 s into a 120 s phase gives 0.25.
        /// </summary>
        public float ActiveWeatherNormalizedTime { get { return Current == null ? 0 : _time / Current.Duration; } }

        private WeatherData Current
        {
            get
            {
                var cycles = CLevelConfig.Instance.WeatherCycles;
                return _index < 0 || cycles.Count == 0 ? null : cycles[_index];
            }
        }

        private void Start()
        {
            CLevelTiming.Instance.OnTimerStart.AddListener(() =>
            {
                UnpauseTimer();
                // On the first call the index moves from -1 to 0, so the first phase starts with
                // the timer.
                SetNextWeatherCycle();
            });
        }

        private void Update()
        {
            if (_paused || Current == null)
                return;
            _time += Time.deltaTime;
            // Time past Duration is dropped, because the next phase starts at 0.
            if (_time >= Current.Duration)
                SetNextWeatherCycle();
        }

        public float GetCurrentWeatherTime()
        {
            return Current == null ? 0 : Current.Duration;
        }

        public void SetNextWeatherCycle()
        {
            var cycles = CLevelConfig.Instance.WeatherCycles;
            if (cycles.Count == 0)
                return;
            // The index wraps around: with 3 phases, index 2 goes to 0.
            _index = (_index + 1) % cycles.Count;
            _time = 0;
            OnWeatherChange.Invoke(ActiveWeather);
        }

        public void PauseTimer()
        {
            _paused = true;
            OnPauseTimer.Invoke();
        }

        public void UnpauseTimer()
        {
            _paused = false;
            OnUnpauseTimer.Invoke();
        }
    }
}
