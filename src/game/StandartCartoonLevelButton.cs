using UnityEngine;

namespace game
{
    public class StandartCartoonLevelButton : CartoonLevelButton
    {
        public override void SetCartoon(MapLevelData levelData)
        {
            int[] cartoonButtonTemp = levelData.CartoonButton;

            // An id of 0 means the cartoon is always open.
            if (cartoonButtonTemp[_cartoonID] == 0)
            {
                _cartoonButton.interactable = true;
                return;
            }


            int cartoonidtemp = cartoonButtonTemp[_cartoonID];
            int leveltemp = ProfileProperty.GetLevelMedal(cartoonidtemp);
            Debug.Log(leveltemp);

            // Otherwise the button opens only once that level has a medal above zero.
            _cartoonButton.interactable = leveltemp > 0;
        }
    }
}
