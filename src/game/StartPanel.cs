/*
 * Shows a level's intro card with time paused: Start fills in the episode, the level name and one
 * text per goal from the level config, and ClosePanel hides the card and hands the level's dialog
 * data to the parent's CDialog.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class StartPanel : MonoBehaviour
    {

        void Awake()
        {
            // Freezes time-scaled updates while the card is open; nothing in this class restores
            // it.
            Time.timeScale = 0;
        }

        void Start()
        {
            var content = transform.Find("content");
            int level = GameController.Current_level_number;
            content.Find("Episode").GetComponent<Text>().text = TextReplaceController.GetTextWithParameter<int>("Episode", level);
            content.Find("Level_text").GetComponent<Text>().text = TextReplaceController.GetLevelName(level);
            var goals = content.Find("Goals");
            var objectives = CLevelConfig.Instance.objectives;
            int nextindex = 0;
            for (int i=0; i < goals.childCount;i++)
            {
                var goal = goals.GetChild(i);
                // Only children whose name contains "goal" take objectives, in child order; with
                // three goal texts and two objectives, the third is hidden.
                if (goal.name.Contains("goal"))
                {
                    if (objectives.Count > nextindex)
                    {
                        // Runs of four spaces are removed from dict_text before it is used as the
                        // text key.
                        goal.GetComponent<Text>().text = TextReplaceController.GetTextWithParameter<int>(objectives[nextindex].dict_text.Replace("    ", ""), objectives[nextindex].need_count);
                    } else
                    {
                        goal.gameObject.SetActive(false);
                    }
                    nextindex++;
                }
            }  
        }
                
        public void ClosePanel()
        {
            gameObject.SetActive(false);
            // The parent must have a CDialog; the card is hidden before the dialog starts.
            transform.parent.GetComponent<CDialog>().MainStart(
                CLevelConfig.Instance.DialogSprites,
                    CLevelConfig.Instance.DialogImage,
                    CLevelConfig.Instance.dialog_key,
                    CLevelConfig.Instance.dialog_left_first);
        }
    }
}
