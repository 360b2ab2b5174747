/*
 * Maps each level to the levels it depends on and checks that all of those have medals. A level
 * number picks its table by hundreds and its slot by the last two digits; an entry packs one or
 * more prerequisite levels in base 10000.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DataLevel", menuName = "MapLelevActicatorData")]
public class MapLevelData : ScriptableObject
{
    /// <summary>
    /// Slot n lists what level n of this table needs; 0 or the level itself means nothing is
    /// required.
    /// </summary>
    [SerializeField]
    private int[] _standartLevelActivators = new int[] {
            0,   // 0 Не выполненный уровень
            1, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
			11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
			21, 22, 23, 24, 25, 26, 27, 28, 29,
			30, 31, 32, 33, 34, 35, 36, 37, 38, 39,
			40, 41, 42, 43, 44};
    [SerializeField]
    private int[] _extraLevelActivators = new int[] {
            0,   // 0 Не выполненный уровень
        101, 
            101, 102, 103, 104, 
            105, 106, 107, 108,
            109, 110, 111, 112,
            113, 114};
    [SerializeField]
    private int[] _collectionsLevelActivators = new int[] { 
            0,   // 0 Не выполненный уровень
        1001,
            1001, 1002, 1003, 1004,
            1005, 1006, 1007, 1008,
            1009, 1010, 1011, 1012,
            1013, 1014
        };
    public int[] StandartLevelActivators => _standartLevelActivators;
    public int[] ExtraLevelActivators => _extraLevelActivators;
    public int[] CollectionsLevelActivators => _collectionsLevelActivators;
    [SerializeField]
    private int[] _cartoonButton = new int[] { 
        -1,   // 0 Не выполненный уровень
        0, 8,  37,  50,  50,  50
    };
    public int[] CartoonButton => _cartoonButton;
    [SerializeField]
    private int[] _ceCartoonButton = new int[] {
        -1,   // 0 Не выполненный уровень
        0, 1010, 1010
    };
    public int[] CeCartoonButton => _ceCartoonButton;
/// <summary>
/// Example: 5 reads standard slot 5, which holds 4, so level 4 needs a medal; an entry 1020003
/// needs medals on both 3 and 102.
/// </summary>
public bool AllPreviousDone(int i)
{
    int index = GetPreviousIndex(i);
    if (index == i)
        return true;
    while (index > 0)
    {
        if (game.ProfileProperty.GetLevelMedal(index % 10000) <= 0)
            return false;
        index = index / 10000;
    }
    return true;
}

/// <summary>
/// 0 to 99 read the standard table, 100 to 199 the extra one, anything higher the collections one;
/// i % 100 must fit the chosen table.
/// </summary>
private int GetPreviousIndex(int i)
{
    var typ = i / 100;
    i = i % 100;
    if (typ <= 0)
        return _standartLevelActivators[i];
    else if (typ <= 1)
        return _extraLevelActivators[i];
    return _collectionsLevelActivators[i];
}
}
