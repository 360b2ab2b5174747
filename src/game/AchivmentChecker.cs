/*
 * Brings two achievement counters in line with saved level medals: it counts standard levels whose
 * medal value is 3 and extra levels with any medal. Only the growth since the last stored count is
 * reported. Awake must load the level data before CheckAchivment runs, because both counting loops
 * take their bounds from its activator arrays. Each increase goes to the awards instance as a
 * delta, the new total is written to the profile, and the profile is saved once at the end.
 */
using UnityEngine;

namespace game
{
    public class AchivmentChecker : MonoBehaviour
    {
        private MapLevelData _levelData;

        private void Awake()
        {
            _levelData = Resources.Load<MapLevelData>("MapLevelData");
        }

        private void ChangeAchivment(string achName, int count)
        {
            // Delta against the stored total. For example, 7 qualifying levels with 5 stored adds
            // 2 and stores 7, while a count at or below the stored value changes nothing.
            int newValue = count - ProfileProperty.GetAchiment(achName);
            if (newValue > 0)
            {
                CInGameAwards.Instance.AddProgress(achName, newValue);
                ProfileProperty.SetAchiment(achName, count);
            }
        }

        public void CheckAchivment()
        {
            int count = GetComleteAllStarLevels();
            Debug.Log(count);
            ChangeAchivment("ach_stars", count);

            count = GetCompleteExtraLevels();
            Debug.Log(count);

            // The same delta update as ChangeAchivment, applied to extra levels that have any
            // medal.
            int newExtraLevelsCount = count - ProfileProperty.GetAchiment("ach_beer");
            if (newExtraLevelsCount > 0)
            {
                CInGameAwards.Instance.AddProgress("ach_beer", newExtraLevelsCount);
                ProfileProperty.SetAchiment("ach_beer", count);
            }

            ProfileManager.SaveProfile();
        }

        private int GetCompleteExtraLevels()
        {
            int res = 0;
            // Slot i of the activators stands for extra level 100 + i; slot 0 is not a level.
            for (int i = 1; i < _levelData.ExtraLevelActivators.Length; i++)
            {
                if (ProfileProperty.GetLevelMedal(100 + i) > 0)
                    ++res;
            }
            return res;
        }

        private int GetComleteAllStarLevels()
        {
            int count = 0;
            // Standard levels are numbered from 1 up to and including the array length.
            for (int i = 1; i <= _levelData.StandartLevelActivators.Length; i++)
            {
                int medal = ProfileProperty.GetLevelMedal(i);
                if (medal == 3)
                    ++count;
            }
            return count;
        }
    }
}
