/*
 * Builds the level's skill buttons from the level config and runs the shared time store that they
 * spend. Awake creates one button per configured skill and places it along the bar by its cost. It
 * then sorts the buttons by x and nudges two or three of them apart so they do not overlap. Update
 * adds the elapsed time to the store, clamped to its maximum, and passes the total to every
 * button, which enables itself once the total reaches its cost. A press counts an achievement
 * step, starts the skill's effect coroutine on this object and subtracts the cost from the store.
 */
using game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Interactable;

namespace game
{
    public class CSkillController : MonoBehaviour
    {
        #region Params
        public float distance = 0;
        public Vector3 startPosition;
        /// <summary>
        /// After Awake this list is sorted left to right by x position.
        /// </summary>
        List<CSkillButton> skillButtons = new List<CSkillButton>(5);
        public CSkillButton skillButtonPrefrab;

        /// <summary>
        /// These lists are indexed by the skill type's integer value, so their entries must follow
        /// the enum order. SkillActiveTime feeds both the button's countdown and the effect
        /// coroutines' waits, so the overlay and the effect last the same length of time.
        /// </summary>
        public List<Sprite> activeSkillSprites;
        public List<Sprite> inactiveSkillSprites;
        public List<float> SkillActiveTime;

        /// <summary>
        /// Kept within 0 to maxTimeStore by ChangeTime.
        /// </summary>
        float curentTimeStore;
        float maxTimeStore;

        Image slider;
        #endregion

        #region Start/InitGameplay
        void Awake()
        {            
            List<CLevelConfig.Skill> levelSkills = FindObjectOfType<CLevelConfig>().skills;

            int cnt = levelSkills.Count;
            // With no skills configured, Awake returns early: the slider is never found and no
            // buttons exist. Start then deactivates the object, so Update never reaches the
            // slider.
            if (cnt <= 0)
            {
                return;
            }

            // The largest cost plus 10. For example, costs 10 and 25 give a maximum of 35. The
            // easy-mode swap below leaves costs untouched, so computing this first does not
            // matter.
            maxTimeStore = levelSkills.Max((CLevelConfig.Skill s) => s.needTime) + 10;

            // This must come before the buttons are built, so that the swapped type chooses the
            // sprites, the handler and the duration.
            if (ProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY)
            {
                ReplaceFreezeSkill(levelSkills);
            }

            Transform bar = transform.Find("Bar");
            slider = bar.Find("Slider").GetComponent<Image>();

            float barWidth = bar.GetComponent<RectTransform>().sizeDelta.x;
            for (int i = 0; i < cnt; i++)
            {
                int skillNum = (int)levelSkills[i].skill;
                CSkillButton skillButton = Instantiate(skillButtonPrefrab);
                skillButtons.Add(skillButton);
                // The name comes from the handler's method name, for example BUTTON_SKILL_FREEZE.
                skillButton.name = "BUTTON_" + GetEnumerator(levelSkills[i].skill).Method.Name;

                skillButton.transform.SetParent(transform, true);
                skillButton.transform.localScale = Vector3.one;
                // forTime and skillStart are declared inside the loop, so each button's lambda
                // captures its own values.
                int forTime = levelSkills[i].needTime;
                // The cost's share of the maximum maps onto the bar's width, centred on the bar.
                // For example, cost 30, maximum 40 and width 400 give (0.75 - 0.5) × 400 = 100, at
                // height 50.
                skillButton.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((forTime / maxTimeStore - 0.5f) * barWidth, 50);
                var skillStart = GetEnumerator(levelSkills[i].skill);
                skillButton.SetParametrs(activeSkillSprites[skillNum], inactiveSkillSprites[skillNum], () => { SkillPress(forTime, skillStart); }, forTime, SkillActiveTime[skillNum]);
            }
            // The comparer scales the difference by 10000 and truncates it to an int, so buttons
            // less than 0.0001 apart compare equal.
            skillButtons.Sort((f, s) => (int)(10000 * (f.transform.localPosition.x - s.transform.localPosition.x)));

            // Only two or three buttons are spread apart; a single button or four or more keep
            // their cost positions.
            if (skillButtons.Count == 2)
            {
                ResolvTwoButtonColision(skillButtons[0].GetComponent<RectTransform>(), skillButtons[1].GetComponent<RectTransform>(), 0);
            }
            else if (skillButtons.Count == 3)
            {
                RectTransform RTB0 = skillButtons[0].GetComponent<RectTransform>();
                RectTransform RTB1 = skillButtons[1].GetComponent<RectTransform>();
                RectTransform RTB2 = skillButtons[2].GetComponent<RectTransform>();

                // The first button's width stands for all three, and the helper likewise measures
                // by the width of its first argument.
                float bWidth = RTB0.sizeDelta.x;

                // The gaps between neighbours, zero or positive after sorting.
                float sizeX01 = RTB1.anchoredPosition.x - RTB0.anchoredPosition.x;
                float sizeX12 = RTB2.anchoredPosition.x - RTB1.anchoredPosition.x;
                // If button 0 is far from button 1, only buttons 1 and 2 are separated, evenly.
                if (sizeX01 > bWidth * 1.5)
                {
                    ResolvTwoButtonColision(RTB1, RTB2, 0);
                }
                else if (sizeX12 > bWidth * 1.5)
                {
                    ResolvTwoButtonColision(RTB0, RTB1, 0);
                }
                else if (sizeX01 > bWidth)
                {
                    // Buttons 0 and 1 are clear of each other but less than 1.5 widths apart.
                    // Spreading 1 and 2 evenly may drag 1 into 0, so 1 is then pushed right from a
                    // fixed 0, and 2 right from 1.
                    ResolvTwoButtonColision(RTB1, RTB2, 0);
                    ResolvTwoButtonColision(RTB0, RTB1, 1);
                    ResolvTwoButtonColision(RTB1, RTB2, 1);
                }
                else if (sizeX12 > bWidth)
                {
                    // This mirrors the case above: 0 and 1 are spread, then 1 is pushed left from
                    // a fixed 2, and 0 left from 1.
                    ResolvTwoButtonColision(RTB0, RTB1, 0);
                    ResolvTwoButtonColision(RTB1, RTB2, -1);
                    ResolvTwoButtonColision(RTB0, RTB1, -1);
                }
                else
                {
                    // Both pairs overlap: 0 is pushed left away from 1 and 2 right away from 1,
                    // while the middle button keeps its cost position.
                    ResolvTwoButtonColision(RTB0, RTB1, -1);
                    ResolvTwoButtonColision(RTB1, RTB2, 1);
                }
            }
        }

        private static void ReplaceFreezeSkill(List<CLevelConfig.Skill> levelSkills)
        {
            // Assigning through the query changes the config's own entries, since they are
            // objects; anything else reading that config afterwards sees the swapped type.
            var freezeSkills = levelSkills.Where(s => s.skill == E_SKILL_TYPE.E_SKILL_FREEZE);
            foreach (var skill in freezeSkills)
            {
                skill.skill = E_SKILL_TYPE.E_SKILL_PLUS_RES_6;
            }
        }

        void Start()
        {
            if (skillButtons.Count > 0)
            {
                StartCoroutine(DelayedStart());
            }
            else
            {
                gameObject.SetActive(false);
                if (CInGameAwards.Instance)
                {
                    // With no skills, the magic wand achievement is given a progress step of -1.
                    CInGameAwards.Instance.AddProgress("ach_magicWand", 0 - 1);
                }
            }

        }

        /// <summary>
        /// Runs Update once so the bar and buttons show their starting state, then keeps the timer
        /// stopped until the player clicks.
        /// </summary>
        IEnumerator DelayedStart()
        {
            Update();
            // Disabling this behaviour stops Update, and with it the time accumulation, while the
            // coroutine itself keeps running.
            enabled = false;
            yield return null;
            yield return null;
            // The click is looked for from the third frame on, and is only accepted while the game
            // is not paused (time scale above 0).
            while (Time.timeScale <= 0 || !Input.GetMouseButtonDown(0))
            {
                yield return null;
            }
            enabled = true;
        }
        #endregion

        /// <summary>
        /// When the gap is smaller than the first button's width, the overlap d = (width - gap) / 2
        /// is shared according to coef. With coef 0 each button moves d apart; with coef 1 only the
        /// second moves, by 2d to the right; with coef -1 only the first moves, by 2d to the left.
        /// For example, width 60 and gap 40 give d = 10.
        /// </summary>
        void ResolvTwoButtonColision(RectTransform RTB0, RectTransform RTB1, float coef)
        {
            float distance = RTB1.anchoredPosition.x - RTB0.anchoredPosition.x;
            if (distance >= RTB0.sizeDelta.x)
            {
                return;
            }
            Vector2 delta = new Vector2((RTB0.sizeDelta.x - distance) / 2, 0);

            RTB0.anchoredPosition += delta * (coef - 1);
            RTB1.anchoredPosition += delta * (coef + 1);

            return;
        }

        #region Update
        void Update()
        {
            // The time is added first, so every button sees this frame's total.
            ChangeTime(Time.deltaTime);
            foreach (var button in skillButtons)
            {
                button.ControllerUpdate(curentTimeStore);
            }
        }
        #endregion

        #region BUTTON HANDLES
        Func<IEnumerator> GetEnumerator(E_SKILL_TYPE SKILL_TYPE)
        {
            // Maps each skill type to its effect coroutine; any unlisted type falls back to the
            // speed-up.
            switch (SKILL_TYPE)
            {
                case E_SKILL_TYPE.E_SKILL_FAST_SPEED:
                    return SKILL_SPEED_UP;
                case E_SKILL_TYPE.E_SKILL_FREEZE:
                    return SKILL_FREEZE;
                case E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE:
                    return SKILL_FAST_RES_GENERATE;
                case E_SKILL_TYPE.E_SKILL_PLUS_RES_3:
                    return SKILL_PLUS_RES;
                case E_SKILL_TYPE.E_SKILL_MORE_RES:
                    return SKILL_MORE_RES;
                case E_SKILL_TYPE.E_SKILL_PLUS_WORKER:
                    return SKILL_ADD_WORKER;
                case E_SKILL_TYPE.E_SKILL_PLUS_RES_6:
                    return SKILL_PLUS_MANY_RES;
                case E_SKILL_TYPE.E_SKILL_PLUS_FOOD:
                    return SKILL_PLUS_FOOD;
                case E_SKILL_TYPE.E_SKILL_PLUS_WOOD:
                    return SKILL_PLUS_WOOD;
                case E_SKILL_TYPE.E_SKILL_PLUS_STONE:
                    return SKILL_PLUS_STONE;
                case E_SKILL_TYPE.E_SKILL_PLUS_GOLD:
                    return SKILL_PLUS_GOLD;
                case E_SKILL_TYPE.E_SKILL_PLUS_GEM:
                    return SKILL_PLUS_GEM;
                case E_SKILL_TYPE.E_SKILL_DISCOUNT:
                    return SKILL_DISCOUNT;
                default:
                    return SKILL_SPEED_UP;
            }
        }

        /// <summary>
        /// The effect coroutine runs on this controller, not on the button. The cost is the
        /// button's needTime, so pressing at a full store of 40 with cost 30 leaves 10.
        /// </summary>
        void SkillPress(float timeCost, Func<IEnumerator> getEnumerator)
        {
            if (CInGameAwards.Instance)
            {
                CInGameAwards.Instance.AddProgress("ach_magicWand", 1);
            }
            StartCoroutine(getEnumerator.Invoke());
            ChangeTime(-timeCost);
        }
        #endregion

        #region TimeHandle
        public void ChangeTime(float addTime)
        {
            // Clamps the result to 0..maxTimeStore. For example, with a maximum of 40, 38 + 5
            // gives 40 and a fill of 1, while a negative result becomes 0.
            curentTimeStore += addTime;
            if (curentTimeStore < 0)
            {
                curentTimeStore = 0;
            }
            if (curentTimeStore > maxTimeStore)
            {
                curentTimeStore = maxTimeStore;
            }
            slider.fillAmount = curentTimeStore / maxTimeStore;
        }
        #endregion
        #region SKILLS
        IEnumerator SKILL_SPEED_UP()
        {
            // Units speed up by 50 percent for the skill's duration, and then the percentage is
            // set back to 0.
            CUnitController.SpeedUpByPercent(50);
            yield return new WaitForSeconds(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_FAST_SPEED]);
            CUnitController.SpeedUpByPercent(0);
        }

        IEnumerator SKILL_FREEZE()
        {
            // Takes effect at once, moving the level timer by 10, with no duration to wait out.
            float addTime = 10;
            CLevelTiming.Instance.ChangeCurentTimer(-addTime);
            yield break;
        }

        IEnumerator SKILL_ADD_WORKER()
        {
            // Makes the bonus worker active for the skill's duration.
            CUnitController.BonusWorker.isInactive = false;
            yield return new WaitForSeconds(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_PLUS_WORKER]);
            CUnitController.BonusWorker.isInactive = true;
        }

        IEnumerator SKILL_MORE_RES()
        {
            int addCount = 1;
            // Indices into ResourceList.BaseResources; each gains one bonus income during the
            // skill, and the same amount is removed after the wait.
            int[] resourcesSet = { 0, 1, 2, 3, 4 };
            for (int i = 0; i < resourcesSet.Length; i++)
            {
                ResourseLevelManager.Instance.AddBonusIncomeResource(ResourceList.BaseResources[resourcesSet[i]], addCount);
            }
            yield return new WaitForSeconds(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_MORE_RES]);
            for (int i = 0; i < resourcesSet.Length; i++)
            {
                ResourseLevelManager.Instance.AddBonusIncomeResource(ResourceList.BaseResources[resourcesSet[i]], -addCount);
            }
        }

        IEnumerator SKILL_PLUS_RES()
        {
            // A one-off grant of 3 of each of the five resources; PLUS_MANY_RES below grants 6 of
            // each.
            ResourceList res = new ResourceList(new int[] { 3, 3, 3, 3, 3 });
            ResourseLevelManager.Instance.AddResource(res);
            yield break;
        }

        IEnumerator SKILL_PLUS_MANY_RES()
        {
            ResourceList res = new ResourceList(new int[] { 6, 6, 6, 6, 6 });
            ResourseLevelManager.Instance.AddResource(res);
            yield break;
        }

        IEnumerator SKILL_FAST_RES_GENERATE()
        {
            int addCount = 2;
            // Taken once as a list, so the generators sped up are the ones restored after the wait.
            var generators = ObjectLevelManager.Instance.LevelObjectsList.Select(o => o.GetComponent<BuildingResource>()).Where(r => r != null).ToList();
            // Each generator's generate time drops by 2 for the duration, and the same 2 is added
            // back afterwards.
            foreach (var gen in generators)
                gen.ChangeGenerateTime(0 - addCount);

            yield return new WaitForSeconds(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_FAST_RES_GENERATE]);

            foreach (var gen in generators)
                gen.ChangeGenerateTime(0 + addCount);
        }

        IEnumerator SKILL_PLUS_FOOD()
        {
            // Each of these grants puts 5 into a single slot of the five-entry list.
            ResourceList res = new ResourceList(new int[] { 5, 0, 0, 0, 0 });
            ResourseLevelManager.Instance.AddResource(res);
            yield break;
        }

        IEnumerator SKILL_PLUS_WOOD()
        {
            ResourceList res = new ResourceList(new int[] { 0, 5, 0, 0, 0 });
            ResourseLevelManager.Instance.AddResource(res);
            yield break;
        }

        IEnumerator SKILL_PLUS_STONE()
        {
            ResourceList res = new ResourceList(new int[] { 0, 0, 5, 0, 0 });
            ResourseLevelManager.Instance.AddResource(res);
            yield break;
        }

        IEnumerator SKILL_PLUS_GOLD()
        {
            ResourceList res = new ResourceList(new int[] { 0, 0, 0, 5, 0 });
            ResourseLevelManager.Instance.AddResource(res);
            yield break;
        }

        IEnumerator SKILL_PLUS_GEM()
        {
            ResourceList res = new ResourceList(new int[] { 0, 0, 0, 0, 5 });
            ResourseLevelManager.Instance.AddResource(res);
            yield break;
        }

        IEnumerator SKILL_DISCOUNT()
        {
            // Raising the change event lets listeners recompute with the discount; it is raised
            // again when the discount ends.
            CLevelController.Instance.Discount = true;
            ResourseLevelManager.Instance.OnResourceCountChange.Invoke();
            yield return new WaitForSeconds(SkillActiveTime[(int)E_SKILL_TYPE.E_SKILL_DISCOUNT]);
            CLevelController.Instance.Discount = false;
            ResourseLevelManager.Instance.OnResourceCountChange.Invoke();
        }
        #endregion
    }

}
