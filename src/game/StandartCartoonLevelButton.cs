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


            int cartoonidtemp = cartoonButtonTemp[_cartoonID];
            int medal = ProfileProperty.GetLevelMedal(cartoonidtemp);
            Debug.Log(medal);

            _cartoonButton.interactable = medal > 0;
        }
    }
}
