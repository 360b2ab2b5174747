/*
 * Asset that holds the standard and extra level button sprites, indexed by medal type.
 */
using UnityEngine;

namespace game
{
    [CreateAssetMenu(fileName = "LevelButtonViewData", menuName = "LevelButton")]
    public class LevelButtonViewData : ScriptableObject
    {
        [SerializeField] Sprite[] _standartSprite = new Sprite[5];
        public Sprite[] StandartSprite => _standartSprite;

        [SerializeField] Sprite[] _extraSptite = new Sprite[5];
        public Sprite[] ExtraSptite => _extraSptite;

        public Sprite GetStandartSprite(int medalType)
        {
            // Offset by one so that medal type -1 maps to slot 0. With five slots, types -1 to 3
            // are valid.
            return _standartSprite[medalType + 1];
        }
        public Sprite GetExtraSprite(int medalType)
        {
            return _extraSptite[medalType + 1];
        }
    }
}
