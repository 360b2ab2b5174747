/*
 * Tracks achievement progress during a level and moves it into the profile. Counters for the level
 * live in level_awards: AddProgress adds to them, CheckAchievment completes any matching
 * Achievment whose goal is met by level plus saved progress, and SaveResults writes the rest to
 * the profile and clears them. Completed achievements are queued as sliding panel animations on
 * unscaled time, so they still play while the game is paused. The panel is looked up again after
 * each scene with "Level" or "Map" in its name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;
using System.Text;

namespace game
{
    /// <summary>
    /// Achievment is a value type, so a changed copy must be written back into the list for its
    /// isComplete flag to stick.
    /// </summary>
    public struct Achievment
    {
        public Achievment(string _need, int _needCount, Sprite _image, string _name, string _key)
        {
            Need = _need;
            NeedCount = _needCount;
            Image = _image;
            Name = _name;
            isComplete = false;
            Key = _key;
        }
        public string       Need;
        public int          NeedCount;
        public Sprite       Image;
        public string       Name;
        public bool         isComplete;
        public string       Key;
    }


        public class CInGameAwards : MonoBehaviour
        {
            readonly float _showTime = 3f;
            readonly float _spaceTime = 0.2f;
            StringBuilder _stringBuilder = new StringBuilder();
            public  static List<Achievment> Achievments;
            public static CInGameAwards Instance { get; private set; }
            private Dictionary<string, int> level_awards;
            private RectTransform achievmentPanel;
            private float _freeStartTime;

            public List<string> award_medal_image;

            void OnEnable()
            {
                // The last enabled instance becomes Instance. Counters are recreated empty, and
                // only the keys listed here, plus the extra keys AddExtraAwardProgress adds, ever
                // accumulate progress.
                Instance = this;
                _freeStartTime = Time.unscaledTime + _spaceTime;
                award_medal_image = new List<string>();
                level_awards = new Dictionary<string, int>();
                
                

                level_awards.Add("ach_magicWand", 0 );
                level_awards.Add("ach_stars", 0);
                level_awards.Add("ach_heand", 0);
                level_awards.Add("ach_nonMagicHeat", 0);
                level_awards.Add("ach_wreath", 0);
                level_awards.Add("ach_ghost", 0);
                level_awards.Add("ach_beer", 0);
                level_awards.Add("ach_sell", 0);
                level_awards.Add("ach_soup", 0);
                level_awards.Add("ach_catapult", 0);
                level_awards.Add("ach_flute", 0);
                level_awards.Add("ach_illusion", 0);
                level_awards.Add("ach_tree", 0);
                level_awards.Add("ach_food", 0);
                level_awards.Add("ach_gem", 0);
                level_awards.Add("ach_stone", 0);
                level_awards.Add("ach_gold", 0);
                level_awards.Add("ach_wood", 0);
                level_awards.Add("ach_builder", 0);
                level_awards.Add("ach_weatherlord", 0);
                level_awards.Add("ach_auror", 0);
                level_awards.Add("ach_islandanchor", 0);

                UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
        }

            void OnDestroy()
            {
                Instance = null;
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
            }

            public void SaveResults()
            {
                AddExtraAwardProgress(GameController.CurrentLevelNumber);
                // A level finished with a magicWand count of exactly 0 adds one to
                // "ach_nonMagicHeat".
                if (level_awards["ach_magicWand"] == 0)
                    AddProgress("ach_nonMagicHeat", 1);

                // A negative magicWand total is clamped to 0 before the loop below adds it to the
                // profile.
                if (level_awards["ach_magicWand"] < 0)
                    level_awards["ach_magicWand"] = 0;

                foreach (var kvp in level_awards)
                    ProfileProperty.SetAchiment(kvp.Key, ProfileProperty.GetAchiment(kvp.Key) + kvp.Value);
                // Keys are copied to a list first because values cannot be assigned while
                // enumerating the dictionary itself.
                level_awards.Keys.ToList().ForEach(k => {
                    level_awards[k] = 0;
                });
            ProfileManager.SaveProfile();
            }


            /// <summary>
            /// Levels not listed give no extra award; a listed level sets its key to 1 at each save, a
            /// replay included.
            /// </summary>
            void AddExtraAwardProgress(int level)
            {
                var k = "";
                switch (level)
                {
                    case 4:
                        k = "ach_1";
                        break;
                    case 5:
                        k = "ach_2";
                        break;
                    case 6:
                        k = "ach_3";
                        break;
                    case 7:
                        k = "ach_4";
                        break;
                   case 15:
                       k = "ach_5";
                       break;
                   case 19:
                       k = "ach_6";
                       break;
                   case 21:
                       k = "ach_7";
                       break;
                   case 23:
                       k = "ach_8";
                       break;
                    case 30:
                        k = "ach_9";
                        break;
                    case 41:
                        k = "ach_10";
                        break;
                    case 43:
                        k = "ach_11";
                        break;
                    case 45:
                        k = "ach_12";
                        break;
                    case 46:
                        k = "ach_13";
                        break;
                    case 47:
                        k = "ach_14";
                        break;
                    case 50:
                        k = "ach_15";
                        break;
                    default:
                        return;
                }
                // The indexer adds the key if it is missing, so the loop in SaveResults then saves
                // it and later AddProgress calls accept it.
                level_awards[k] = 1;
                CheckAchievment(k);
            }

            void OnLevelFinishedLoading(Scene scene, LoadSceneMode mode)
            {
                if (scene.name.Contains("Level"))
                {

                TrySetAchievmentPanel();
                }
                if (scene.name.Contains("Map"))
                {
                    // This assumes a Map scene contains an AwardsControl.
                    FindObjectOfType<AwardsControl>().SetAwardsValue(true);
                    TrySetAchievmentPanel();
                }
            }

            void TrySetAchievmentPanel()
            {
                GameObject achevmentPanelObj = GameObject.Find("AchievmentPanel");
                if (!achevmentPanelObj) return;

                achievmentPanel = achevmentPanelObj.GetComponent<RectTransform>();
            }

            public void AddProgress(ResourceList resList)
            {
                foreach (var item in resList)
                {
                    if (!ResourceList.isBase(item.Key))
                        AddProgress(item.Key.name, item.Value);
                    else
                    {
                        // A base resource maps to an "ach_" key with "_res" removed. Example: a
                        // sprite named "wood_res" becomes "ach_wood". Other resources use the
                        // sprite name as it is.
                        _stringBuilder.Clear().Append("ach_").Append(item.Key.name).Replace("_res", "");
                        AddProgress(_stringBuilder.ToString(), item.Value);
                    }
                }
            }



            public void AddProgress(string _name, int _count)
            {
                // Names with no counter are ignored, so any unknown key is dropped silently.
                if (!level_awards.ContainsKey(_name)) return;

                level_awards[_name] += _count;

                CheckAchievment(_name);
            }

            void CheckAchievment (string _name)
            {
                // With no panel found in the current scene, nothing is checked; the counts still
                // build up and are saved by SaveResults.
                if (achievmentPanel == null) return;
                if (Achievments == null) return;
                for (int i = 0; i < Achievments.Count; i++)
                {
                    Achievment achievment = Achievments[i];
                    if (_name == achievment.Need)
                    {
                        int level_award = level_awards[_name];
                        int profile_award = ProfileProperty.GetAchiment(_name);

                        // The goal counts saved progress plus this level's. Example: NeedCount 10,
                        // profile 7, level 3 gives 10 ≤ 10, so it completes; the profile becomes
                        // 10 and the level counter 0, and SaveResults adds nothing more for it.
                        if (
                            !achievment.isComplete &&
                            achievment.NeedCount <= level_award + profile_award
                            )
                        {
                            achievment.isComplete = true;
                            Achievments[i] = achievment;
                            ProfileProperty.SetAchiment(_name, ProfileProperty.GetAchiment(_name) + level_awards[_name]);
                            ProfileManager.SaveProfile();
                            level_awards[_name] = 0;
                            ShowPanel(achievment , achievmentPanel);
                        }
                    }
                }
            }




            private void ShowPanel(Achievment achiev, RectTransform panel)
            {
                // _freeStartTime is when the panel is next free. Example: at time 10 with the
                // panel free at 10.2, the wait is 0.2 and the panel is next free at 13.4; another
                // achievement at 10.5 waits 2.9 s.
                float waitTime = _freeStartTime - Time.unscaledTime;
                StartCoroutine(MovePanel(achiev , waitTime , panel));
                _freeStartTime = Mathf.Max(_freeStartTime, Time.unscaledTime) + _showTime + _spaceTime;
            }

            private IEnumerator MovePanel(Achievment achiev , float waitTime, RectTransform panel)
            {
                if (waitTime > 0)
                    yield return new WaitForSecondsRealtime(waitTime);
                
                // The show time is split into three equal parts of 1 s each: slide up by the
                // panel's height, hold, then slide back.
                float timePart = _showTime / 3f;

                // Expected layout: child 0 holds the achievement image and child 2 its name text.
                panel.GetChild(0).GetComponent<Image>().sprite = achiev.Image;
                panel.GetChild(2).GetComponent<Text>().text = achiev.Name;

                Vector2 minVector = new Vector2(0, panel.anchoredPosition.y);
                Vector2 maxVector = minVector + new Vector2(0, panel.sizeDelta.y);
                float t = 0;
                while (t < timePart)
                {
                    panel.anchoredPosition = Vector2.Lerp(minVector, maxVector, t / timePart);
                    yield return  null;
                    t += Time.unscaledDeltaTime;
                }
                panel.anchoredPosition = maxVector;

                yield return new WaitForSecondsRealtime(timePart);

                 t = Time.unscaledDeltaTime;
                while (t < timePart)
                {
                    
                    panel.anchoredPosition = Vector2.Lerp(maxVector, minVector, t / timePart);
                    yield return null;
                    t += Time.unscaledDeltaTime;
                }
                panel.anchoredPosition = minVector;
            }
        }
}
