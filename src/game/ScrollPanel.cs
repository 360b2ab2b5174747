/*
 * Shows a sprite with localized text looked up by the sprite's name, and freezes the game while
 * visible: enabling pauses all sounds and sets time scale to 0, disabling resumes them and sets it
 * back to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using game;


namespace game
{
    public class ScrollPanel : Panel
    {
        [SerializeField]
        private Text text;

        [SerializeField]
        private Image image;

        public void Show(Sprite sprite)
        {
            image.sprite = sprite;
            text.text = TextReplaceController.GetText(sprite.name);
            Open();
        }

        private void OnEnable()
        {
            SoundManager.SetAllSoundPause(true);
            Time.timeScale = 0;
        }

        private void OnDisable()
        {
            SoundManager.SetAllSoundPause(false);
            Time.timeScale = 1;
        }
    }
}
