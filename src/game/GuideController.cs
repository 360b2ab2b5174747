/*
 * Shows a paged list of guide texts for the current level with one highlighted dot per page, and
 * pauses game time while the guide is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace game
{
    public class GuideController : MonoBehaviour
    {
        public Text IndexText;
        public Text CurentText;
        public List<Image> Loups;
        public Color InactivColor;
        List<string> texts = new List<string>(12);

        int curentIndex = 0;

        private void Start()
        {
            // Drops the first six characters of the scene name: a scene Level_3 gives level 3 and
            // key prefix G3_str_.
            string levelName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Remove(0, 6);
            string prefKey = "G" + levelName + "_str_";
            for (int i = 1; i <= Loups.Count; i++)
            {
                string textTemp = TextReplaceController.GetTextByKey(prefKey + i);

                // A result that still contains the key is treated as a missing text, so loading
                // stops at the first gap.
                if (textTemp.Contains(prefKey))
                    break;

                texts.Add(textTemp);
            }

            for (int i = texts.Count; i < Loups.Count; i++)
            {
                Loups[i].gameObject.SetActive(false);
            }

            for (int i = 0; i < texts.Count; i++)
            {
                Loups[i].color = InactivColor;
            }

            // With no texts this does nothing, as the range check rejects index 0.
            setCurentIndex(0);
        }

        public void OnOff()
        {
            gameObject.SetActive(!gameObject.activeSelf);
        }

        void OnEnable()
        {
            Time.timeScale = 0;
        }

        void OnDisable()
        {
            Time.timeScale = 1;
        }

        void setCurentIndex(int i)
        {
            // Out-of-range requests are ignored, so GoNext on the last page and GoPriv on the
            // first change nothing.
            if (i < 0)
                return;

            if (i >= texts.Count)
                return;

            Loups[curentIndex].color = InactivColor;
            Loups[i].color = Color.white;
            curentIndex = i;
            CurentText.text = texts[i];
            // Page three of five reads 3/5.
            IndexText.text = (i + 1) + "/" + (texts.Count);
        }

        public void GoNext()
        {
            setCurentIndex(curentIndex + 1);
        }

        public void GoPriv()
        {
            setCurentIndex(curentIndex - 1);
        }

        void Update()
        {

        }
    }
}
