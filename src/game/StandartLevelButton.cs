/*
 * Level button variant that tags itself as Standart and takes its icon from the standard sprite
 * set, chosen by medal type.
 */
using UnityEngine;

namespace game
{
    public class StandartLevelButton : LevelButton
    {
        public override void SetSprite()
        {
            var icon = Resources.Load<LevelButtonViewData>("LevelButtonViewData").GetStandartSprite(_medalType);
            SetImage(icon);
        }

        protected override void SetType()
        {
            _typeButton = LevelButtonType.Standart;
        }
    }
}
