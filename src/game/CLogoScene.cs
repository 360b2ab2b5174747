/*
 * Plays a sequence of splash logos read from config. Each entry supplies a sprite, a display time
 * in milliseconds and a skippable flag, kept in parallel lists by index. StartLogo sets the
 * countdown, and Update fades the image in and out around its midpoint. Update calls NextLogo when
 * time runs out or a key skips a skippable logo. NextLogo destroys the finished sprite and
 * advances, and once the index passes the last logo Update moves to the main menu.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace game
{
    public class CLogoScene : MonoBehaviour
    {
        public float timeToHide = 1f;

        public Image mainImage;
        private readonly List<Sprite> _sprites = new List<Sprite>();
        /// <summary>
        /// Starts at -1, so the first NextLogo destroys nothing and advances to index 0.
        /// </summary>
        private int _currentIndex = - 1;
        private readonly List<int> _times = new List<int>();
        private readonly List<bool> _skippables = new List<bool>();
        private float _middleTime;
        private float _currentTime;
        private bool _currentSkippable;

        /// <summary>
        /// White with zero alpha; Update copies it and changes only the alpha.
        /// </summary>
        private readonly Color _fadeColor = new Color(1f, 1f, 1f, 0f);

        [SerializeField]
        private ConfigHandler _configHandler;

        public void Initialize(ConfigHandler configHandler)
        {
            _configHandler = configHandler;
        }

        void Start ()
        {
            var logoSettings = _configHandler.LoadLogoSettingsFromXMl();
            Debug.Log(logoSettings.Count());
            foreach(var settings in logoSettings)
            {
                _sprites.Add(settings._sprite);
                _times.Add(settings._time);
                _skippables.Add(settings._isSkippable);
            }
          
            NextLogo();
            // Adds half a second to the first logo without moving _middleTime. Its computed alpha
            // therefore stays below zero for the first 0.5 s, which delays its fade-in.
            _currentTime += 0.5f;
        }

        void NextLogo()
        {
            if (_currentIndex >= 0 && _currentIndex < _sprites.Count)
            {
                Destroy(_sprites[_currentIndex]);
            }

            _currentIndex++;

            if (_currentIndex >= _sprites.Count)
            {
                return;
            }

            StartLogo(_currentIndex);
        }

        void StartLogo(int index)
        {
            mainImage.color = _fadeColor;
            mainImage.sprite = _sprites[index];
            _currentSkippable = _skippables[index];
            // Total time is the display time plus one fade in and one fade out; 3000 ms with
            // timeToHide 1 gives 5 s and a midpoint of 2.5 s.
            _currentTime = _times[index] / 1000f + 2f * timeToHide;
            _middleTime = _currentTime / 2f;
        }

        // Update is called once per frame
        void Update ()
        {
            if (Input.anyKeyDown && _currentSkippable)
            {
                NextLogo();
            }

            _currentTime -= Time.deltaTime;
            var tempFade = _fadeColor;
            // Before the midpoint the elapsed time (2·middle − current) drives alpha, and after it
            // the remaining time does. With the 5 s example, alpha is 0.5 both at 0.5 s elapsed
            // and at 0.5 s left.
            tempFade.a = (_currentTime > _middleTime ? _middleTime * 2f - _currentTime : _currentTime) / timeToHide;
            mainImage.color = tempFade;

            if (_currentTime < 0)
            {
                NextLogo();
            }

            // After the last logo, NextLogo leaves the index equal to the count, which triggers
            // the scene change.
            if (_currentIndex >= _sprites.Count)
            {
                MoveToNextScene();
            }
        }

        private void MoveToNextScene()
        {
            SceneManager.Instance.MoveToScene("MainMenuScene");
        }
    }
}
