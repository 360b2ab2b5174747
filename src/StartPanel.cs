/*
 * Pre-level panel that freezes game time and fills the episode name, level label and one goal line
 * per active objective; ClosePanel closes it and raises OnStartPanelClose.
 */
using game;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class StartPanel : Panel
{
    public UnityEvent OnStartPanelClose;
    void Start()
    {
        Time.timeScale = 0f;

        Transform content = transform.Find("content");
        int level = game.GameController.CurrentLevelNumber;
        content.Find("Episode").GetComponent<Text>().text = TextReplaceController.GetLevelName(level);
        content.Find("Level_text").GetComponent<Text>().text = TextReplaceController.GetTextThroughParameter<int>("ToLevelString", level);
        Transform goals = content.Find("Goals");
        var objectives = game.CLevelConfig.Objectives.Value;
        int num = 0;
        // Skips leading children until one whose name contains "goal"; with no such child GetChild
        // throws.
        while (!goals.GetChild(num).name.Contains("goal"))
            num++;
        for (int i = 0; i < objectives.Count; ++i)
        {
            game.Objective o = objectives[i];
            // Objectives with a zero count take no slot.
            if (o.currentCount > 0)
            {
                string text = TextReplaceController.GetTextWithParameter(o.textKey.Replace("    ", ""), o.currentCount);

                if (num >= goals.childCount)
                    break;

                goals.GetChild(num).GetComponent<Text>().text = text;
                ++num;
            }
        }

        // Hides unused slots: with children title, goal1, goal2, goal3 and two active objectives,
        // goal3 is hidden.
        while (num < goals.childCount)
        {
            goals.GetChild(num).gameObject.SetActive(false);
            ++num;
        }
    }


    public void ClosePanel() {
        Close();
        OnStartPanelClose.Invoke();
    }
}
