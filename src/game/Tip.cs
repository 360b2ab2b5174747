/*
 * Caches the child Text components named Name, Text and Result into slots 0, 1 and 2, then hides
 * its own object. setText fills the slots in that order, so all three children must exist and
 * tipText needs at least three entries.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Tip : MonoBehaviour
    {

        private Text []texts;

        void Awake()
        {
            texts = new Text[3];

            foreach (Text text in gameObject.GetComponentsInChildren<Text>(true))
            {
                if (text.name == "Name")
                {
                    texts[0] = text;
                }
                if (text.name == "Text")
                {
                    texts[1] = text;
                }
                if (text.name == "Result")
                {
                    texts[2] = text;
                }
            }
            gameObject.SetActive(false);
        }

        internal void setText(string[] tipText)
        {
            for(int i = 0; i < texts.Length; i++)
            {
                texts[i].text = tipText[i];
            }
        }
    }
}
