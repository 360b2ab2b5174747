/*
 * Builds a level's walkthrough text once and caches it on the asset. The text holds the level
 * name, a goals heading and one dashed line per objective, followed by numbered steps. The steps
 * are all strings whose key contains "walkthrough_step_" followed by the level number and an
 * underscore. Objectives are text keys, optionally with a parameter after a '|'.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "WalkthroughItem", menuName = "WalkthroughItem", order = 58)]
    public class WalkthroughItem : ScriptableObject
    {
        [SerializeField]
        public int LevelNumber;
        [SerializeField]
        public Sprite LevelScreenshot;
        [SerializeField]
        public List<string> LevelObjectives;

        private string _walkthroughText;
        private const string StepKey = "walkthrough_step_";

        public string GetWalkthroughText()
        {
            if (!string.IsNullOrEmpty(_walkthroughText))
                return _walkthroughText;
            _walkthroughText = PrepareWalkthroughText();
            return _walkthroughText;
        }

        private string PrepareWalkthroughText()
        {
            StringBuilder stringBuilder = new StringBuilder();

            stringBuilder.AppendLine(TextReplaceController.GetLevelName(LevelNumber));
            stringBuilder.AppendLine();
            // The goals heading is added only when there is at least one objective.
            if (LevelObjectives.Count > 0)
                stringBuilder.AppendLine(TextReplaceController.GetTextByKey("Goals"));

            foreach(var objective in LevelObjectives)
            {
                stringBuilder.Append(" - ");
                // Only the first two parts are used, so anything after a second '|' is ignored.
                var split = objective.Split('|');
                if (split.Length > 1)
                {
                    // we need to replace [value] in string[0] by string[1]
                    stringBuilder.AppendLine(TextReplaceController.GetTextWithParameter(split[0], split[1]));
                }
                else
                {
                    stringBuilder.AppendLine(TextReplaceController.GetTextByKey(split[0]));
                }
            }

            stringBuilder.AppendLine();
            
            // Example: level 3 takes every string containing "walkthrough_step_3_", numbered from
            // 1.
            string[] steps = TextReplaceController.GetStringsContains($"{StepKey}{LevelNumber}_");
            for (int i = 0; i < (steps.Length); ++i)
            {
                stringBuilder.Append(i + 1);
                stringBuilder.Append(") ");
                stringBuilder.AppendLine(steps[i]);
            }
            return stringBuilder.ToString();
        }

    }
}
