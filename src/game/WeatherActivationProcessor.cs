/*
 * Fires OnEnable on the first weather change to TargetWeather and OnDisable on the next weather
 * change after that, listening to the level's weather controller from Start until
 * DisableProcessing. _isWeatherActive keeps OnDisable from firing without a prior OnEnable.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
	public class WeatherActivationProcessor : MonoBehaviour
	{
		public WeatherTypes TargetWeather;
		public WeatherActivationEvents _activationEvents;
		
		private WeatherController _weatherController;
		private bool _isWeatherActive;

		private void Start()
		{
			_weatherController = CLevelController.Instance.WeatherController;
			_weatherController.OnWeatherChange.AddListener(OnWeatherChange);
		}

		public void DisableProcessing()
		{
			_weatherController.OnWeatherChange.RemoveListener(OnWeatherChange);
		}

		private void OnWeatherChange(WeatherTypes weatherType)
		{
			if (weatherType == TargetWeather && !_isWeatherActive)
			{				
				_isWeatherActive = true;
				_activationEvents.OnEnable.Invoke();
				return;
			}
			if (_isWeatherActive)
			{
				_isWeatherActive = false;
				_activationEvents.OnDisable.Invoke();
			}
		}
	}

}
