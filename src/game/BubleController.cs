/*
 * Shows a map bubble over a button, with text built from the button's name split at its last
 * underscore. Clicks are ignored while the button is not interactable or the left mouse button is
 * held. One entry point treats the suffix as a level number, and the other passes prefix and
 * suffix to a parameterised text lookup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BubleController : MonoBehaviour
    {
        public MapBubble bubble;

        public void ShowBubble(Button _button)
        {
            // The part after the last underscore must parse as an integer. For example, 'level_12'
            // gives the name of level 12.
            ShowBubble(_button, (string prefix, string number) => { return TextReplaceController.GetLevelName(int.Parse(number)); });
        }

        public void ShowNamedBubble(Button _button)
        {
            ShowBubble(_button, TextReplaceController.GetTextWithParameter<string>);
        }

        private void ShowBubble(Button _button, System.Func<string, string, string> getText)
        {
            if (!_button.interactable)
                return;
            if (Input.GetMouseButton(0))
                return;

            string[] splits = SplitName(_button.name);
            string text = getText(splits[0], splits[1]);

            bubble.Show(_button.transform.position, text);
        }

        private string[] SplitName(string name)
        {
            string[] _strings = new string[2];
            // The name must contain an underscore. The prefix is everything before the last one
            // and the suffix everything after it.
            int lastPos = name.LastIndexOf('_');
            _strings[0] = name.Remove(lastPos);
            _strings[1] = name.Substring(lastPos + 1);

            return _strings;
        }

        public void HideGoldStarBubble()
        {
            GameObject.Find("gold_star_buble").gameObject.SetActive(false);
        }
        public void HideBubble()
        {
            if (bubble)
                bubble.Hide();
        }
    }
}
