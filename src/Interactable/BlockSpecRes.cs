/*
 * Blocks and unblocks the object's current state by setting or clearing the special-requirement
 * sprite on its price. FreeObject uses the reference that BlockObject looks up, so BlockObject
 * must come first.
 */
using UnityEngine;

namespace Interactable
{
    public class BlockSpecRes : MonoBehaviour, IObjectComponent
    {
        private InteractableObject self;

        public void OnStartObject()
        {
        }

        public void BlockObject(Sprite BlockSprite)
        {
            self = GetComponent<InteractableObject>();
            self.CurrentState.Price.SpecialRequirementsSprite = BlockSprite;
        }

        public void FreeObject()
        {
            self.CurrentState.Price.SpecialRequirementsSprite = null;
        }
    }
}
