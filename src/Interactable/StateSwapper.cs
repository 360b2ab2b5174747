/*
 * Keeps one child visible as the parent interactable object changes state. All children start
 * hidden except the first, and every state change hides the current one and shows the next,
 * stopping at the last child. The first child must exist.
 */
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class StateSwapper : MonoBehaviour, IObjectComponent
    {
        private InteractableObject self;
        private int CurrentStateIndex;

        public void OnStartObject()
        {
            self = GetComponentInParent<InteractableObject>();

            for (int i = 0; i < transform.childCount; ++i)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }

            transform.GetChild(CurrentStateIndex).gameObject.SetActive(true);

            self.OnStateChange.AddListener(i => { SetNextState(); });
        }

        private void SetNextState()
        {
            if (CurrentStateIndex >= transform.childCount - 1)
                return;

            transform.GetChild(CurrentStateIndex).gameObject.SetActive(false);
            ++CurrentStateIndex;

            transform.GetChild(CurrentStateIndex).gameObject.SetActive(true);
        }
    }
}
