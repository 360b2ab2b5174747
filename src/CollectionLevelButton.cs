/*
 * Level button that tags itself as a collections button and shows the standard sprite loaded for
 * its medal type.
 */
using game;
using UnityEngine;

public class CollectionLevelButton : LevelButton
{
    public override void SetSprite()
    {
        var sprite = Resources.Load<LevelButtonViewData>("LevelButtonViewData").GetStandartSprite(this._medalType);
        this.SetImage(sprite);
    }
    protected override void SetType()
    {
        _typeButton = LevelButtonType.Collections;
    }
}
