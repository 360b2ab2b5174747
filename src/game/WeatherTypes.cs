using UnityEngine.Events;

namespace game
{
    public enum WeatherTypes
    {
        Day,
        Night
    }

    /// <summary>
    /// One phase of CLevelConfig.WeatherCycles: its weather and its length in seconds.
    /// </summary>
    [System.Serializable]
    public class WeatherData
    {
        public WeatherTypes Weather;
        public float Duration;
    }

    [System.Serializable]
    public class WeatherActivationEvents
    {
        public UnityEvent OnEnable = new UnityEvent();
        public UnityEvent OnDisable = new UnityEvent();
    }
}
