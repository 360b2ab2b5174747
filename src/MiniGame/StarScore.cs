/*
 * Keeps the round score and lights the silver and gold star animators as their thresholds are
 * crossed. It shows the score as spaced digits, and getCurenResult turns the current score into 0,
 * 1 or 2 for the result panel.
 */
using game;
using UnityEngine;
using UnityEngine.UI;

namespace MiniGame
{
    public class StarScore : MonoBehaviour
    {
        public int NeedToGold;
        private int curentScore;
        private int NeedToSilver;
        int deltaSilverGold = 10;

        private Animator SilverStar;
        private Animator GoldStar;
        private Animator GoldDuck;
        private Text Count;

        private void Awake()
        {
            if (ProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY)
                NeedToGold = 0;
            // Silver sits ten points below gold, floored at 0, so NeedToGold 25 gives 15. On easy
            // both thresholds become 0, so both stars light at once.
            NeedToSilver = NeedToGold - deltaSilverGold;
            if (NeedToSilver < 0)
                NeedToSilver = 0;


            // Includes inactive children; entry 0 is skipped, and entries 1 to 3 are taken in the
            // order returned.
            Animator[] animators = GetComponentsInChildren<Animator>(true);
            SilverStar = animators[1];
            GoldStar = animators[2];
            GoldDuck = animators[3];
            Count = GetComponentInChildren<Text>();
        }

        void Start()
        {
            ChangeScore(0);

        }

        public void ChangeScore(int delta)
        {
            curentScore += delta;
            if (curentScore < 0)
                curentScore = 0;
            // Stars are only ever switched on here, so they stay lit if the score later falls.
            if (NeedToGold <= curentScore)
            {
                GoldStar.enabled = true;
            }
            if (NeedToSilver <= curentScore)
            {
                SilverStar.enabled = true;
            }
            if (delta > 1)
            {
                GoldDuck.gameObject.SetActive(false);
                GoldDuck.gameObject.SetActive(true);
            }
            // A score of 105 is shown as "1  0  5".
            Count.text = string.Join("  ", curentScore.ToString().ToCharArray());
        }

        public int getCurenResult()
        {
            if (NeedToGold <= curentScore)
            {
                return 2;
            }
            if (NeedToSilver <= curentScore)
            {
                return 1;
            }
            return 0;

        }
    }
}
