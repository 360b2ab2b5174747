/*
 * HUD widget showing the active weather's icon and a bar that drains as that weather runs out,
 * driven by the level's WeatherController events. It hides itself when the level config hides
 * weather UI; the bar turns gray while the timer is paused and white while it runs.
 */
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Concrete non-generic subclass so Unity can serialize the mapping in the Inspector.
/// </summary>
[System.Serializable]
public class WeatherTypeToIconDictionary : SerializableDictionary<WeatherTypes, Sprite> { }

public class WeatherIndicator : MonoBehaviour
{
    [SerializeField]
    private WeatherTypeToIconDictionary _icons = new WeatherTypeToIconDictionary();
    [SerializeField]
    private Image _weatherIcon;
    [SerializeField]
    private Image _weatherTimebar;
    private WeatherController _weatherController;

    // Start is called before the first frame update
    void Start()
    {
        if (CLevelConfig.Instance.HideWeatherInterface)
        {
            gameObject.SetActive(false);
            // An inactive object gets no Update, so the unset controller is never read.
            return;
        }

        _weatherController = CLevelController.Instance.WeatherController;
        _weatherTimebar.fillAmount = 1f;
        _weatherController.OnWeatherChange.AddListener(OnWeatherChange);

        SetTimebarColor(Color.gray);
        _weatherController.OnPauseTimer.AddListener(() => SetTimebarColor(Color.gray));
        _weatherController.OnUnpauseTimer.AddListener(() => SetTimebarColor(Color.white));
    }

    // Update is called once per frame
    void Update()
    {
        // Normalized time 0.25 leaves the bar 0.75 full.
        _weatherTimebar.fillAmount = 1f - _weatherController.ActiveWeatherNormalizedTime;
    }

    private void OnWeatherChange(WeatherTypes weatherType)
    {
        _icons.TryGetValue(_weatherController.ActiveWeather, out Sprite icon);
        _weatherIcon.sprite = icon;
        // A weather time above 300 also turns the bar gray.
        if (_weatherController.GetCurrentWeatherTime() > 300f)
            SetTimebarColor(Color.gray);
        else
            SetTimebarColor(Color.white);
    }

    public void SetTimebarColor(Color color)
    {
        _weatherTimebar.color = color;
    }
}
