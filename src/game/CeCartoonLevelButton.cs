using UnityEngine;

namespace game
{
    public class CeCartoonLevelButton : CartoonLevelButton
    {

        public override void SetCartoon(MapLevelData levelData)
        {
            // The stored id is looked up for a medal, and any medal above zero opens the button.
            int cartoonidtemp = levelData.CeCartoonButton[_cartoonID];
            int leveltemp = ProfileProperty.GetLevelMedal(cartoonidtemp);

            // As for the standard cartoons, 0 in the data means always open.
            _cartoonButton.interactable = cartoonidtemp == 0 || leveltemp > 0;
        }
    }
}
