/*
 * Builds a scrolling credits list from the text pairs whose keys contain authors_, then moves it
 * upward without end, wrapping to the bottom once it passes the top.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CreditsPanel : MonoBehaviour
    {
        private static string KeyStart = "authors_";
        public Text HeaderText;
        public Text BodyText;


        private float fullUp;
        private RectTransform textParent;

        IEnumerator Start()
        {
            textParent = HeaderText.transform.parent.GetComponent<RectTransform>();

            foreach (var pair in TextReplaceController.GetPairsContains(KeyStart))
            {
                var isHead = IsHead(pair.Key);

                if (isHead)
                {
                    // An empty body line goes before each header as a spacer.
                    Instantiate(BodyText, textParent).text = "";
                }

                Instantiate(isHead ? HeaderText : BodyText, textParent).text = pair.Value;
            }

            HeaderText.gameObject.SetActive(false);
            BodyText.gameObject.SetActive(false);

            yield return null;
            textParent.anchoredPosition = new Vector2(0, 6000);
        }

        private bool IsHead(string key)
        {
            // The character right after the prefix decides: authors_Team is a header, authors_team
            // a body line.
            return char.IsUpper(key[KeyStart.Length]);
        }

        void Update()
        {
            float half = textParent.sizeDelta.y + 600;
            half /= 2;
            // For a list 2400 high, half is 1500, so past y 1500 it jumps to -1500; the starting
            // 6000 jumps at once for any list under 11400 high.
            if (textParent.anchoredPosition.y > half)
            {
                textParent.anchoredPosition = new Vector2(0, -half);
            }

            textParent.anchoredPosition += new Vector2(0, Time.deltaTime * 100);
        }

    }
}
