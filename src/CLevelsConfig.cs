/*
 * Holds per-level gold time targets edited in the inspector and answers lookups by level number
 * and difficulty. One persistent instance survives scene loads, and Awake arranges the six lists
 * into a 3×3 table indexed by difficulty and level type. GetGoldTime splits the level number into
 * a type and an index, picks the list and returns 0 when the index lies past the list's end.
 */
using System.Collections.Generic;
using UnityEngine;
using game;

public class CLevelsConfig : MonoBehaviour
{
    public static CLevelsConfig Instance;

    public List<float> LevelsGoldTime;
    public List<float> ExtraLevelsGoldTime;
    public List<float> CollectorGoldTime;
    public List<float> HardLevelsGoldTime;
    public List<float> HardExtraLevelsGoldTime;
    public List<float> HardCollectorGoldTime;
    /// <summary>
    /// Rows are difficulty values and columns are level types: 0 regular, 1 extra, 2 collector.
    /// </summary>
    private List<float>[,] GoldTimeLists = new List<float>[3,3];

    private void Awake()
    {
        // A second copy is destroyed before it can touch Instance or the table.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        GoldTimeLists[0,0] = LevelsGoldTime;
        GoldTimeLists[0,1] = ExtraLevelsGoldTime;
        GoldTimeLists[0,2] = CollectorGoldTime;
        // Difficulty rows 0 and 1 point at the same normal lists; only row 2 uses the hard lists.
        GoldTimeLists[1,0] = LevelsGoldTime;
        GoldTimeLists[1,1] = ExtraLevelsGoldTime;
        GoldTimeLists[1,2] = CollectorGoldTime;
        GoldTimeLists[2,0] = HardLevelsGoldTime;
        GoldTimeLists[2,1] = HardExtraLevelsGoldTime;
        GoldTimeLists[2,2] = HardCollectorGoldTime;
    }

    public float GetGoldTime(int level, DIFFICULTY_NAMES difficulty)
    {
        // Hundreds select the type, capped at 2, and the remainder is the index; for example level
        // 105 gives type 1, index 5, and level 412 gives type 2, index 12.
        int type = System.Math.Min(level / 100, 2);
        int index = level % 100;

        return GetElementByIndex(GetGoldTImeList(type, difficulty), index);
    }

    List<float>  GetGoldTImeList(int type, DIFFICULTY_NAMES difficulty)
    {
        return GoldTimeLists[(int)difficulty, type];
    }

    float GetElementByIndex(List<float> list, int i)
    {
        // Levels with no configured entry get 0 instead of an out-of-range exception.
        if (i >= list.Count) return 0;
        return list[i];
    }
}
