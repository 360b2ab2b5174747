/*
 * Shows the end-of-round panel. It saves in-game awards when an instance exists, titles the panel
 * with the level name and dims the medals beyond the earned count. It then stores the medal only
 * if it beats the saved one, and saves the profile.
 */
using game;
using UnityEngine;
using UnityEngine.UI;


namespace MiniGame
{
    public class ResultPanel : MonoBehaviour
    {
        public Text title;
        public Text time_text;

        public void show()
        {
            this.gameObject.SetActive(true);
            if (CInGameAwards.Instance)
            {
                CInGameAwards.Instance.SaveResults();
            }
            title.text = TextReplaceController.GetLevelName(GameController.CurrentLevelNumber);
            int medalCount = this.transform.parent.GetComponentInChildren<StarScore>().getCurenResult();
            if (medalCount < 0)
                medalCount = 0;
            
            var medals = this.transform.Find("medals");
            for (int i = 0; i < 3; i++)
            {
                // A result of 0 dims children 1 and 2, a result of 1 dims child 2, and a result of
                // 2 dims none.
                if (i > medalCount)
                {
                    medals.GetChild(i).GetComponent<Image>().color = new Color(0, 0, 0, 0.25f);
                }
            }

            int medal = ProfileProperty.GetLevelMedal(GameController.CurrentLevelNumber);
            // Stored medals are one higher than the StarScore result, so 0, 1 and 2 become 1, 2
            // and 3.
            int newMedal = medalCount + 1;
            if (newMedal <= 0)
                newMedal = 1;
            if (newMedal > medal)
            {
                ProfileProperty.SetLevelMedal(GameController.CurrentLevelNumber, newMedal);
            }

            ProfileManager.SaveProfile();
        }


    }
}
