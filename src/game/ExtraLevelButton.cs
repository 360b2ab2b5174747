/*
 * Level button variant that tags itself as Extra and takes its icon from the extra sprite set,
 * chosen by the button's medal type.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class ExtraLevelButton : LevelButton
    {
        public override void SetSprite()
        {
            var icon = Resources.Load<LevelButtonViewData>("LevelButtonViewData").GetExtraSprite(_medalType);
                SetImage(icon);
        }

        protected override void SetType()
        {
            _typeButton = LevelButtonType.Extra;
        }
    }
}
