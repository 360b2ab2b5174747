/*
 * Shows one walkthrough's screenshot and text. Until the first ShowWalkthrough call, the image is
 * transparent and the text is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class GuideDisplayPanel : MonoBehaviour
    {
        public Image WalkthroughImage;
        public Text WalkthroughText;
        Scrollbar _scrollbar;

        void Awake()
        {
            _scrollbar = GetComponentInChildren<Scrollbar>(true);
            WalkthroughImage.color = Color.clear;
            WalkthroughText.text = "";
        }

        public void ShowWalkthrough(WalkthroughItem walkthrough)
        {
            WalkthroughImage.color = Color.white;
            WalkthroughImage.sprite = walkthrough.LevelScreenshot;
            WalkthroughText.text = walkthrough.GetWalkthroughText();
            // Resets the scroll position so that each new walkthrough starts from the same end.
            _scrollbar.value = 1;
        }
    }
}
