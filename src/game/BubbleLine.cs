/*
 * Lays out a row of sprite and amount pairs from a ResourceList and clones the last image and text
 * slot whenever more entries are needed than there are slots. Only positive amounts whose sprite
 * passes IsNeedShow are shown. With the CheckResources flag, amounts the level cannot afford get
 * the bright color. A null list or a list with nothing to show hides the whole line.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class BubbleLine : MonoBehaviour
    {
        List<Image> images = new List<Image>();
        List<Text> texts = new List<Text>();

        [SerializeField]
        private Color brightColor;

        [SerializeField]
        private Color defaultColor;

        private void Awake()
        {

        }

        private void Update ()
        {

        }

        private void FillBubbleLine(ResourceList res, BubbleLineOptions option)
        {
            if (res == null)
            {
                this.gameObject.SetActive(false);
                return;
            }
            // i counts the entries shown and is the next slot to fill. Skipped entries do not use
            // a slot.
            int count = images.Count;
            int i = 0;
            foreach (var pair in res)
            {
                if (i >= count)
                {
                    // Clones go under the same parent as the last slot, so the lists grow to fit
                    // the largest list seen.
                    images.Add(Instantiate(images[count - 1], images[count - 1].transform.parent));
                    texts.Add(Instantiate(texts[count - 1], texts[count - 1].transform.parent));
                    ++count;
                }
                if (pair.Value > 0)
                {
                    if (ResourceList.IsNeedShow(pair.Key))
                    {
                        this.texts[i].text = pair.Value.ToString();
                        TextReplaceController.SetTextParametr(this.texts[i]);
                        this.images[i].sprite = pair.Key;
                        if (checkOption(option, BubbleLineOptions.CheckResources))
                        {
                            var haveEnough = ResourseLevelManager.Instance.EnoughResource(pair.Key, pair.Value);
                            texts[i].color = haveEnough ? defaultColor : brightColor;
                        }
                        ++i;
                    }
                }
            }
            // Slots beyond the shown count stay in the lists but are hidden, ready for reuse on
            // the next call.
            for (int j = 0; j < count; ++j)
            {
                var active = j < i;
                images[j].gameObject.SetActive(active);
                texts[j].gameObject.SetActive(active);
            }
            // Every shown amount except the last gets ' /' appended. For example, three entries
            // read '5 /', '2 /' and '1'.
            for (int j = 0; j < i - 1; ++j)
            {
                texts[j].text = texts[j].text + " /";
            }
            this.gameObject.SetActive(i != 0);
        }

        private bool checkOption(BubbleLineOptions option, BubbleLineOptions mask)
        {
            // True only when every bit of mask is set in option.
            return (option & mask) == mask;
        }

    }
}
