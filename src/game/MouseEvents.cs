/*
 * Turns Unity's mouse messages on an object's collider into four UnityEvents: enter, exit, and
 * left or right button release over the object. The collider is 2D when present and 3D otherwise;
 * whether it is enabled is the disabled flag. Disabling stops the events, and while
 * InteractionLock is set, writes to the flag are ignored.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class MouseEvents : MonoBehaviour
    {
        public bool InteractionLock { get; set; }
        /// <summary>
        /// The state is kept in the collider rather than a field, so another script that toggles
        /// the collider changes it too.
        /// </summary>
        public virtual bool IsInteractionDisabled
        {
            get
            {
                if(_collider != null)
                    return !_collider.enabled;
                return !_collider3d.enabled;
            }
            set
            {
                // While locked, the collider state stays as it is.
                if(InteractionLock)
                    return;
                if(_collider != null)
                    _collider.enabled = !value;
                else
                    _collider3d.enabled = !value;
            }
        }

        private Collider2D _collider;
        private Collider _collider3d;
        public UnityEvent OnMouseEnterInteraction = new UnityEvent();
        public UnityEvent OnMouseLeftDownInteraction = new UnityEvent();
        public UnityEvent OnMouseRightDownInteraction = new UnityEvent();
        public UnityEvent OnMouseExitInteraction = new UnityEvent();

        /// <summary>
        /// RemoveAllListeners drops listeners added from code; listeners set in the Inspector
        /// remain.
        /// </summary>
        public void ClearAllListeners()
        {
            OnMouseEnterInteraction.RemoveAllListeners();
            OnMouseExitInteraction.RemoveAllListeners();
            OnMouseLeftDownInteraction.RemoveAllListeners();
            OnMouseRightDownInteraction.RemoveAllListeners();
        }
        
        void Awake()
        {
            // The 3D collider is looked up only when there is no 2D one.
            _collider = GetComponent<Collider2D>();
            if(_collider == null)
                _collider3d = GetComponent<Collider>();
        }

        protected void OnMouseEnter()
        {
            if(IsInteractionDisabled)
                return;
            OnMouseEnterInteraction.Invoke();
        }

        public void OnMouseOver()
        {
            if(IsInteractionDisabled)
                return;
            // Despite the event names, these fire when the button is released over the object.
            if (Input.GetMouseButtonUp(0))
            {
                OnMouseLeftDownInteraction.Invoke();
            }
            if (Input.GetMouseButtonUp(1))
            {
                OnMouseRightDownInteraction.Invoke();
            }
        }

        protected void OnMouseExit()
        {
            if(IsInteractionDisabled)
                return;
            OnMouseExitInteraction.Invoke();
        }
    }
}
