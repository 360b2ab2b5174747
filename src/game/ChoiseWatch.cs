/*
 * A multiple-state choice whose speech bubble also shows the chosen state's sprite as its big
 * sprite.
 */
using UnityEngine;

namespace game
{
    public class ChoiseWatch : Interactable.MultipleStateChoice
    {
        protected override BubbleInfo GetBubbleInfo(Interactable.State _case, bool isIncomShow)
        {
            BubbleInfo bubbleInfo = base.GetBubbleInfo(_case, isIncomShow);
            bubbleInfo.bigSprite = _case.StateSprite;
            return bubbleInfo;
        }
    }
}
