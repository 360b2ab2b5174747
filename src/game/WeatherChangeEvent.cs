/*
 * Serializable event type carrying the new weather, so it can appear in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    [System.Serializable]
	public class WeatherChangeEvent : UnityEvent<WeatherTypes>
	{}
}
