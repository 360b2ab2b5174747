using RotaryHeart.Lib.SerializableDictionary;
using UnityEngine;

namespace game
{
    public class CeCartoonLevelButton : CartoonLevelButton
    {

        public override void SetCartoon(MapLevelData levelData)
        {
            int cartoonidtemp = levelData.CeCartoonButton[_cartoonID];
            int leveltemp = ProfileProperty.GetLevelMedal(cartoonidtemp);

            _cartoonButton.interactable = leveltemp > 0;
        }
    }
}
