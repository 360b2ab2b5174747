/*
 * Fills in and shows the level-result panel. The parameterless Show reads elapsed time and medal
 * from CLevelTiming if one exists, else from a MajongTimer on the parent. It formats the time as
 * minutes:seconds and passes both to Show(medal, time). That overload saves in-game awards, hides
 * medal icons beyond the earned count, and stores the medal in the profile only when it beats the
 * saved one.
 */
using UnityEngine;
using UnityEngine.UI;
using Majong;


namespace game
{
    public class CLevelResult : MonoBehaviour
    {
        public Text title;
        public Text time_text;


        public void Show()
        {
            title.text = TextReplaceController.GetLevelName(GameController.CurrentLevelNumber);
            float time = 0; int medal = 0;
            CLevelTiming levelTiming = CLevelTiming.Instance;
            if (levelTiming)
            {
                // Adds the sum of timer shifts made through ChangeCurentTimer to the scaled play
                // time.
                time = levelTiming.game_main_timer + levelTiming.externalChangedTime;
                medal = levelTiming.medal;
            }
            else if (transform.parent.GetComponent<MajongTimer>())
            {
                time = transform.parent.GetComponent<MajongTimer>().FullTime;
                medal = transform.parent.GetComponent<MajongTimer>().Medal;
            }
            int time_int = (int)time;
            // Example: 125.7 s truncates to 125, giving "2:05".
            string formattedTime = $"{time_int / 60}:{time_int % 60:00}";
            string result_time = TextReplaceController.GetTextWithParameter<string>("Time", formattedTime);
            Show(medal, result_time);
        }

        public void Show(int medal, string time)
        {

            if (CInGameAwards.Instance)
                CInGameAwards.Instance.SaveResults();

            // A zero or negative medal is still shown and saved as one medal.
            if (medal <= 0) medal = 1;

            gameObject.SetActive(true);
            time_text.text = time;
            Transform parrent = transform.Find("medals");
            // Children 3 to 5 of "medals" are the three icons; child 3+k becomes transparent when
            // k >= medal, so medal 2 hides only child 5.
            for (int i = 3; i < 6; i++)
            {
                if (i - 3 >= medal)
                    parrent.GetChild(i).GetComponent<Image>().color = new Color(0, 0, 0, 0);
            }
            // save medal
            int curr_medal = ProfileProperty.GetLevelMedal(GameController.CurrentLevelNumber);
            if (medal > curr_medal)
                ProfileProperty.SetLevelMedal(GameController.CurrentLevelNumber, medal);
            ProfileManager.SaveProfile();

        }

    }
}
