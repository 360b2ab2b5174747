/*
 * Fills every Award under this object, inactive ones included, with progress read from the
 * profile, and can rebuild the global achievement list on demand. On the first Start, the ancestor
 * three levels up is moved to a fixed far position and left there for one frame so its children
 * can initialise. It is then deactivated and returned to its anchored position. SetAwardsValue
 * then runs and creates the global list only if none exists yet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class AwardsControl : MonoBehaviour
    {
        private readonly List<Award> Awards = new List<Award>(30);
        private bool isFirstTime = true;

        private void Awake()
        {
            Awards.AddRange(gameObject.GetComponentsInChildren<Award>(true));
        }

        private IEnumerator Start()
        {
            if (isFirstTime)
            {
                isFirstTime = false;
                RectTransform rect = transform.parent.parent.parent.gameObject.GetComponent<RectTransform>();
                //for start awake
                Vector3 startPos = rect.anchoredPosition3D;
                rect.position = new Vector3(100f, 100f, 100f);

                yield return new WaitForEndOfFrame();

                rect.gameObject.SetActive(false);
                rect.anchoredPosition3D = startPos;
                SetAwardsValue(CInGameAwards.Achievments == null);
            }
        }

        public void SetAwardsValue(bool setGlobalAchievment)
        {
            if (setGlobalAchievment)
                CInGameAwards.Achievments = new List<Achievment>(Awards.Count);

            int countMedal = 0;

            foreach (Award awa in Awards)
            {
                awa.parentStart();
                // Award names use '|' to mark variants. The text key turns each '|' into '_',
                // while the profile key drops everything from the last '|'. For example,
                // 'ach_stars|2' reads 'ach_stars' and looks up 'ach_stars_2_text'.
                string key = awa.name.Replace('|', '_');

                string awardName = awa.name;
                if (awardName.IndexOf('|') >= 0)
                    awardName = awardName.Remove(awardName.LastIndexOf('|'));
                int currentValue = ProfileProperty.GetAchiment(awardName);
                int needValue = awa.setRichedValue(currentValue);
                if (awa.isGoldMedal())
                    countMedal++;

                string tipText = TextReplaceController.GetTextByKey(key + "_text");
                string tipName = TextReplaceController.GetTextByKey(key + "_name");
                // Unearned medals get a 'current/threshold' line such as '4/10'. Earned ones
                // return 0 and get an empty line.
                string tipResult = needValue <= 0 ? "" : TextReplaceController.GetTextWithParameter<string>("Collected", currentValue.ToString() + "/" + needValue.ToString());

                awa.setFullTipText(tipName, tipText, tipResult);

                if (setGlobalAchievment)
                {
                    // Earned medals return 0 from setRichedValue and are left out of the global
                    // list. Mathf.Abs keeps the stored goal non-negative.
                    if (needValue != 0)
                    {
                        Sprite img = awa.GetImage();
                        CInGameAwards.Achievments.Add(
                            new Achievment(awardName, Mathf.Abs(needValue), img, tipName, key)
                            );
                    }
                }
            }
        }
    }
}
