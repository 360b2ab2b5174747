/*
 * Shows one achievement medal as a UI image that is gray until the stored progress reaches the
 * serialized Level threshold, and white after that. parentStart must run before setRichedValue,
 * setFullTipText and the mouse handlers, because it fetches the Image and allocates the
 * three-entry tip array they use. When a hide sprite is set and the medal is not yet earned, the
 * icon, tip name and tip text are replaced with spoiler content.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Award : MonoBehaviour {

        public int lastValue;
        public Sprite HideSprite;

        [SerializeField]
        private int Level;

        public string[] TipText;

        private Sprite image;
        private Image self;
        private readonly Color startAlphaColor = new Color(0f, 0f, 0f, 40f / 255);
        private readonly Color shadowColor = new Color(0.6f, 0.6f, 0.6f, 1);

        private void Awake()
        {
            // Keeps the original child sprite before setRichedValue may swap in HideSprite, so
            // GetImage still returns the real icon.
            image = transform.Find("Image").GetComponent<Image>().sprite;
        }

        public void parentStart()
        {
            self = gameObject.GetComponent<Image>();
            self.color = shadowColor;
            TipText = new string[3];
        }
        public bool isGoldMedal()
        {
            return Level <= lastValue;
        }

        public int setRichedValue(int value)
        {
            lastValue = value;
            self.color = isGoldMedal() ? Color.white : shadowColor;
            if (HideSprite && !isGoldMedal())
                transform.Find("Image").GetComponent<Image>().sprite = HideSprite;

            // Returns 0 once earned and the threshold otherwise. For example, Level 10 with value
            // 4 returns 10.
            if (isGoldMedal())
                return 0;
            return Level;
        }

        internal void setFullTipText(string tipName, string tipText, string tipResult)
        {
            bool isSpoiler = HideSprite && !isGoldMedal();
            TipText[0] = isSpoiler ? TextReplaceController.GetText("Spoiler") : tipName;
            TipText[1] = isSpoiler ? TextReplaceController.GetText("Spoiler_text") : tipText;
            TipText[2] = tipResult;

            FindTextAndFill("name", TipText[0]);
            FindTextAndFill("text", TipText[1]);
            FindTextAndFill("result", TipText[2]);
        }

        private void FindTextAndFill(string textName, string text)
        {
            Transform nameGO = transform.Find(textName);
            // A missing child or Text component leaves that field unset without error.
            if (!nameGO)
                return;
            Text textComp = nameGO.GetComponent<Text>();
            if (!textComp)
                return;
            textComp.text = text;
        }

        public void MouseOver()
        {
            // White marks an earned medal, so hover tinting applies only to unearned ones. The
            // hover color is black at about 16% alpha.
            if (self.color == Color.white)
                return;
            self.color = startAlphaColor;
        }

        public void MouseExit()
        {
            if (self.color == Color.white)
                return;
            self.color = shadowColor;
        }

        public Sprite GetImage()
        {
            return image;
        }
    }
}
