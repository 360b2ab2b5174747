/*
 * Keeps an Animator in step with its parent interactable object's state progress. A progress value
 * of exactly zero fires the Next trigger to enter the following animation state. Any other value
 * replays the current base-layer state at that normalized time, so the animation tracks the work.
 */
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class AnimationSynchronizer : MonoBehaviour, IObjectComponent
    {
        protected static int trigerNext = Animator.StringToHash("Next");
        protected static int layerIndex = 0;

        private InteractableObject self;
        private Animator Animator;
        private int CurrentStateIndex;

        public void OnStartObject()
        {
            self = GetComponentInParent<InteractableObject>();
            Animator = GetComponent<Animator>();

            self.OnStateProgress.AddListener(OnStateProgress);
        }

        private void OnStateProgress(EventInfo info)
        {
            if(info.f == 0)
            {
                Animator.SetTrigger(trigerNext);
            }
            else
            {
                AnimatorStateInfo st = Animator.GetCurrentAnimatorStateInfo(layerIndex);
                Animator.Play(st.shortNameHash, layerIndex, info.f);
            }
        }
    }
}
