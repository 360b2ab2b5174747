/*
 * Limits how many cycles an object's states can run: every completion counts Count down, at zero
 * the StateController's CycleIndex is set to -1, and below zero OnLimitReach fires.
 */
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class CycleLimiter : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private int Count = 1;
        [SerializeField]
        private UnityEvent OnLimitReach = new UnityEvent();

        private InteractableObject self;
        private CImageHolder          Holder;
        public void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            Holder = GetComponentInChildren<CImageHolder>();
            if (Holder)
            {
                Holder.SetTime(1);
            }
            // The start counts as one completion, so a Count of 1 becomes 0 right away and the
            // next completion takes it to -1 and fires the event.
            OnObjectStagesComplete(null);
            self.OnObjectStatesComplete.AddListener(OnObjectStagesComplete);
            self.OnBubbleInfoUpdate.AddListener(BubbleInfoAdd);
        }

        private void OnObjectStagesComplete(EventInfo info)
        {
            if (Holder)
            {
                Holder.SetSpriteBy(Count);
            }
            Debug.Log(Count);

            Count--;
            if (Count == 0)
            {
                self.GetComponent<StateController>().CycleIndex = -1;
            }

            if (Count < 0)
                OnLimitReach.Invoke();
        }

        protected void BubbleInfoAdd(BubbleInfo Info)
        {
            // One is added back because Count has already been lowered for the current run.
            Info.timesLeft = Count + 1;
        }
    }
}
