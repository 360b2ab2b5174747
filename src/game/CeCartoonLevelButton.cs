/*
 * Unlocks a cartoon button from the CeCartoonButton table, where the entry at _cartoonID names a
 * level whose earned medal, if any, opens it.
 */
using UnityEngine;

namespace game
{
    public class CeCartoonLevelButton : CartoonLevelButton
    {

        public override void SetCartoon(MapLevelData levelData)
        {
            int level = levelData.CeCartoonButton[_cartoonID];
            int medal = ProfileProperty.GetLevelMedal(level);

            // As for the standard cartoons, 0 in the data means always open.
            _cartoonButton.interactable = level == 0 || medal > 0;
        }
    }
}
