/*
 * Unlocks a cartoon button from the CartoonButton table: a zero entry at _cartoonID means always
 * open, otherwise the named level needs a medal above zero.
 */
using UnityEngine;

namespace game
{
    public class StandartCartoonLevelButton : CartoonLevelButton
    {
        public override void SetCartoon(MapLevelData levelData)
        {
            int[] cartoonButtonTemp = levelData.CartoonButton;

            if (cartoonButtonTemp[_cartoonID] == 0)
            {
                _cartoonButton.interactable = true;
                return;
            }


            int medal = ProfileProperty.GetLevelMedal(cartoonButtonTemp[_cartoonID]);
            Debug.Log(medal);

            _cartoonButton.interactable = medal > 0;
        }
    }
}
