using UnityEngine;

namespace Interactable
{
    /// <summary>
    /// Base class for parts that can veto an interaction: it joins the object's OnHandleInteraction
    /// and ANDs the subclass's GetResult into the shared isAllTrue flag.
    /// </summary>
    public abstract class StateBlock : MonoBehaviour, IObjectComponent
    {
        protected InteractableObject _self;

        public virtual void OnStartObject()
        {
            _self = GetComponentInParent<InteractableObject>();
            _self.OnHandleInteraction.AddListener(OnHandleInteraction);
        }

        void OnHandleInteraction(EventInfo info)
        {
            if(!info.isAllTrue)
                return;
            info.isAllTrue &= GetResult();
        }

        protected abstract bool GetResult();
    }
}
