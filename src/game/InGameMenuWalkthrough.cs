/*
 * Loads the current level's walkthrough from Resources, shows it in the child guide panel, and
 * unloads it again on destroy.
 */
using UnityEngine;

namespace game
{
    public class InGameMenuWalkthrough : MonoBehaviour
    {
        WalkthroughItem _curentLvlWalkthrough;
        GuideDisplayPanel _guideDisplayPanel;

        void Awake()
        {
            _guideDisplayPanel = GetComponentInChildren<GuideDisplayPanel>();
            var levelNumber = GameController.CurrentLevelNumber;
            // For example, level 7 loads "Walkthroughs/Level7".
            var path = string.Format("Walkthroughs/Level{0}", levelNumber);
            _curentLvlWalkthrough = Resources.Load<WalkthroughItem>(path);
        }

        void Start()
        {
            // This runs in Start, after every Awake, so the panel's own Awake clearing cannot
            // overwrite it.
            _guideDisplayPanel.ShowWalkthrough(_curentLvlWalkthrough);
        }

        void OnDestroy()
        {
            Resources.UnloadAsset(_curentLvlWalkthrough);
        }
    }
}
