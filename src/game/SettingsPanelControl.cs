/*
 * Binds the settings UI to stored profile values: loadSettings fills sliders and toggles from the
 * profile, applySettings writes them back and applies volume, cursor and hint changes at once, and
 * saveSettings persists the profile separately. The full-screen toggle follows the actual screen
 * mode every frame. isLoaded stops applySettings while controls are being filled, and
 * isChangeVideoMode stops changeVideoMode from flipping the mode while the toggle is set by code.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class SettingsPanelControl : MonoBehaviour
    {
        public Slider soundSlider;
        public Slider musicSlider;
        public Toggle cursorButton;
        public Toggle full_screen_button;
        public Toggle hints_button;

        public Panel warningPanel;

        private bool isLoaded;
        private bool isChangeVideoMode;

        private void OnEnable()
        {
            isChangeVideoMode = false;
            isChangeVideoMode = true;
            loadSettings();
            
            if (CScreenResolutionController.Instance && CScreenResolutionController.Instance.IsFailWindowed)
            {
                // Full-screen switching is locked when the resolution controller reports
                // IsFailWindowed.
                full_screen_button.interactable = false;
            }
        }

        private void Update()
        {
            isChangeVideoMode = false;
            full_screen_button.isOn = Screen.fullScreen;
            isChangeVideoMode = true;
        }

        public void loadSettings()
        {
            isLoaded = false;
            soundSlider.value = ProfileCommonProperty.GetSoundVolume();
            musicSlider.value = ProfileCommonProperty.GetMusicVolume();
            cursorButton.isOn   = ProfileCommonProperty.CheckSystemCursor();
            hints_button.isOn = ProfileCommonProperty.CheckShowHint();
            isLoaded = true;
        }

        public void applySettings()
        {
            if (!isLoaded)
                return;
            // Slider value is scaled by 100 and truncated, e.g. 0.755 is stored as 75.
            ProfileCommonProperty.SetSoundVolume((int)(soundSlider.value * 100));
            ProfileCommonProperty.SetMusicVolume((int)(musicSlider.value * 100));
            ProfileCommonProperty.SetSystemCursor(cursorButton.isOn);
            ProfileCommonProperty.SetShowHint(hints_button.isOn);

            SoundManager.SetMusicVolume(musicSlider.value);
            SoundManager.SetSoundVolume(soundSlider.value);

            GameController.SetSystemCursor(cursorButton.isOn);

            if (!hints_button.isOn)
                allHintOff();
        }

        public void playExampleSound()
        {
            AudioSource audio = GetComponent<AudioSource>();
            // Plays a sample at the sound slider volume, ignoring presses while one is still
            // playing; needs an AudioSource on the same object.
            if (!audio.isPlaying)
            {
                audio.volume = soundSlider.value;
                audio.Play();
            }
        }

        public void saveSettings()
        {
            ProfileManager.SaveProfile();
        }

        public void changeVideoMode()
        {
            if (!isChangeVideoMode)
                return;
            isChangeVideoMode = false;
            Screen.fullScreen = !Screen.fullScreen;
            isChangeVideoMode = true;
        }
    
        private void allHintOff()
        {
            // Turns off every active tutorial hint in the scene.
            CTutorialHint[] allHints = FindObjectsOfType<CTutorialHint>();
            foreach(CTutorialHint hint in allHints)
            {
                hint.HintOff();
            }
        }
    }
}
