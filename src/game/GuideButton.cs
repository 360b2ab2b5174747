/*
 * A toggle in the walkthrough list for one level. It labels itself with the level name, becomes
 * interactable only once the level has a medal above zero, and shows its walkthrough in the
 * scene's GuideDisplayPanel when switched on. Level 1's button selects itself at start, and the
 * walkthrough assets are unloaded when the button is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GuideButton : MonoBehaviour
    {
        public WalkthroughItem WalkthroughData;
        ToggleSpriteSwap _toggle;
        GuideDisplayPanel _guidePanel;
        Text _buttonText;

        void Awake()
        {
            _toggle = GetComponent<ToggleSpriteSwap>();
            _guidePanel = FindObjectOfType<GuideDisplayPanel>();
            _buttonText = GetComponentInChildren<Text>();
            _buttonText.text = TextReplaceController.GetLevelName(WalkthroughData.LevelNumber);
            _toggle.interactable = ProfileProperty.GetLevelMedal(WalkthroughData.LevelNumber) > 0;
            _toggle.onValueChanged.AddListener(OnValueChanged);
        }

        void OnValueChanged(bool isOn)
        {
            // Switching off does nothing; the guide changes when another button in the group is
            // switched on and runs this same handler.
            if (isOn)
            {
                _guidePanel.ShowWalkthrough(WalkthroughData);
            }
        }

        void Start()
        {
            if (WalkthroughData.LevelNumber == 1 && _toggle.interactable)
            {
                //Doing this because of the Toggle's awake methods that mark the image to be enabled
                this.ExecAtTheEndOfFrame(() => _toggle.isOn = true);
                // With switch-off disallowed, the group always keeps one walkthrough selected.
                _toggle.group.allowSwitchOff = false;
            }
        }

        void OnDestroy()
        {
            Resources.UnloadAsset(WalkthroughData.LevelScreenshot);
            Resources.UnloadAsset(WalkthroughData);
        }
    }
}
