/*
 * Turns mouse events on the object's Collider2D into UnityEvents and wires default reactions to
 * them. Hovering shows the info bubble, a left release starts an interaction and hides the bubble,
 * a right release cancels an interaction whose work has not begun, and leaving hides the bubble.
 * OnStartObject must run before any mouse event, since it caches the collider and the
 * InteractableObject. Interaction is disabled by switching the collider off.
 */
using UnityEngine;
using UnityEngine.Events;
using game;

namespace Interactable
{
    public class InteractionController : MonoBehaviour
    {
        InteractableObject self;
        [SerializeField]
        bool AddHandleListener = true;
        [SerializeField]
        bool AddAutoInteractionDisabled = true;
        [SerializeField]
        protected UnityEvent
            MouseEnterInteraction = new UnityEvent(),
            MouseLeftDownInteraction = new UnityEvent(),
            MouseRightDownInteraction = new UnityEvent(),
            MouseExitInteraction = new UnityEvent();


        Collider2D collider;

        /// <summary>
        /// Unity sends OnMouse messages only to enabled colliders, so this flag is stored directly
        /// as collider.enabled.
        /// </summary>
        public bool IsInteractionDisabled
        {
            get
            {
                return !collider.enabled;
            }
            set
            {
                collider.enabled = !value;
            }
        }


        internal void OnStartObject()
        {
            collider = GetComponent<Collider2D>();
            self = GetComponent<InteractableObject>();
            AddListnerByDefault();
        }

        protected virtual void AddListnerByDefault()
        {
            MouseEnterInteraction.AddListener(ShowBubble);
            if (AddHandleListener)
                MouseLeftDownInteraction.AddListener(self.HandleInteraction);
            MouseLeftDownInteraction.AddListener(HideBubble);
            MouseRightDownInteraction.AddListener(() =>
            {
                // Cancels only while the current state's progress is 0, that is before its work
                // has started.
                if (self.CurrentState.Progres == 0)
                    self.workerController.CancelInteraction();
            });
            MouseExitInteraction.AddListener(HideBubble);
            if (AddAutoInteractionDisabled)
                self.OnStateChange.AddListener((info) => { if (info.i < 0) { IsInteractionDisabled = true; } });

        }


        protected void OnMouseEnter()
        {
            if (IsInteractionDisabled) return;
            MouseEnterInteraction.Invoke();
        }

        public void OnMouseOver()
        {
            if (IsInteractionDisabled) return;
            // Both checks fire on the frame a button is released while the pointer is over the
            // collider.
            if (Input.GetMouseButtonUp(0))
                MouseLeftDownInteraction.Invoke();
            if (Input.GetMouseButtonUp(1))
                MouseRightDownInteraction.Invoke();
        }

        protected void OnMouseExit()
        {
            if (IsInteractionDisabled) return;
            MouseExitInteraction.Invoke();
        }


        public void ShowBubble()
        {
            // Each OnBubbleInfoUpdate listener fills part of this object before the level's bubble
            // shows it.
            var info = new BubbleInfo();
            self.OnBubbleInfoUpdate.Invoke(info);
            game.CLevelController.Instance.Bubble.ShowBubble(info);
        }
        public void HideBubble()
        {
            game.CLevelController.Instance.Bubble.HideBubble();
        }
    }
}
