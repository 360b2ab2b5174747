/*
 * Advances the level's weather controller to its next weather cycle when called.
 */
using UnityEngine;


namespace game
{
	public class WeatherChangeComponent : MonoBehaviour
	{
		public void SetNextWeather()
		{
			CLevelController.Instance.WeatherController.SetNextWeatherCycle();
		}
	}
}
