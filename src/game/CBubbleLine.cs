/*
 * Drives one row of the bubble made of paired icon and text slots matched by index. One overload
 * puts a single text and sprite into a chosen slot. The other lists a ResourceList, reusing slots
 * and cloning the last pair when more are needed. Each overload sets the row's visibility and
 * returns it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
namespace game
{
    public class CBubbleLine : MonoBehaviour
    {
        List<Image> Images = new List<Image>();
        List<Text> Texts = new List<Text>();

        [SerializeField]
        public Color DefaultColor = Color.black;
        [SerializeField] 
        Color BrightColor = Color.red;

        private void Awake()
        {
            Texts.AddRange(GetComponentsInChildren<Text>());
            // The first Text found, which is the object's own Text if it has one, is dropped so
            // Texts[i] lines up with Images[i]. At least one pair must remain, because growth
            // clones Images[len - 1].
            Texts.RemoveAt(0);
            Images.AddRange(GetComponentsInChildren<Image>());
        }
        public bool FillBubbleLine(Sprite sprite, string text, bool isChangeColor, bool isChoice, int index)
        {
            // The row shows only when the text is non-empty. Passing a null sprite hides that
            // slot's icon, because a Unity object converts to false when it is null.
            gameObject.SetActive(!string.IsNullOrEmpty(text));
           
            Texts[index].text = text;
            TextReplaceController.SetTextParametr(Texts[index]);
            Images[index].sprite = sprite;
            Images[index].gameObject.SetActive(sprite);

            return gameObject.activeSelf;
        }

        public bool FillBubbleLine(ResourceList res, bool isChangeColor, bool isChoice)
        {
            if (res == null)
            {
                gameObject.SetActive(false);
                return false;
            }

            // Clones added by earlier calls stay in the lists, so len only grows across calls.
            int len = Math.Min(Images.Count, Texts.Count);
            int index = 0;
            foreach (var item in res)
            {
                if (index >= len)
                {
                    Images.Add(Instantiate(Images[len - 1], Images[len - 1].transform.parent));
                    Texts.Add(Instantiate(Texts[len - 1], Texts[len - 1].transform.parent));
                    len++;
                }
                // Zero amounts and resources that IsNeedShow rejects take no slot, so the shown
                // entries are packed from slot 0.
                if (item.Value != 0 && ResourceList.IsNeedShow(item.Key))
                {
                    // Only the magnitude is printed and colour carries the sign. Example: {wood:
                    // 5, stone: -3} with isChangeColor false gives "5" in DefaultColor and "3" in
                    // BrightColor.
                    Texts[index].text = Math.Abs(item.Value).ToString();
                    TextReplaceController.SetTextParametr(Texts[index]);
                    Images[index].sprite = item.Key;
                    if (isChangeColor)
                    {
                        // In cost mode, the colour depends on whether the player has enough of
                        // that resource rather than on the sign.
                        bool good = ResourseLevelManager.Instance.EnoughResource(item.Key, item.Value);
                        Texts[index].color = good ? DefaultColor : BrightColor;
                    }
                    else
                    {
                        Texts[index].color = item.Value > 0 ? DefaultColor : BrightColor;
                    }
                    index++;
                }
            }
            for (int i = 0; i < len; ++i)
            {

                bool next = i < index;
                Images[i].gameObject.SetActive(next);
                Texts[i].gameObject.SetActive(next);
            }

            if (isChoice)
            {
                // Choice rows mark alternatives: every shown slot but the last gets " /", so the
                // example above reads "5 /" and "3".
                for (int i = 0; i < index - 1; i++)
                {
                    Texts[i].text = Texts[i].text + " /";
                }
            }

            gameObject.SetActive(index != 0);
            return gameObject.activeSelf;
        }
    }
}
