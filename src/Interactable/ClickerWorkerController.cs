/*
 * Advances a state by player clicks instead of workers: worker checks always fail and the worker
 * hooks do nothing. The first click of a round pays the state's price and attaches BlockBubble.
 * Each click reports progress as ClickCount / (WorkTime + 1), and reaching 1 resets the count,
 * detaches the listener and starts the timed work.
 */
using UnityEngine;

namespace Interactable
{
    public class ClickerWorkerController : WorkerController
    {
        private int ClickCount = 0;

        protected int clickLeft;

        protected ParticleSystem ClickFX;

        internal override void OnStartObject()
        {
            base.OnStartObject();

            ClickFX = transform.Find("ClickFX").GetComponent<ParticleSystem>();
        }
        internal override void AddBubbleInfo(game.BubbleInfo info)
        {
            base.AddBubbleInfo(info);
        }
        internal override void CheckWorkerInteraction(EventInfo info)
        {
            info.isAllTrue = false;
        }
        internal override void AddWorkerTarget(EventInfo info)
        {
        }

        public override void StartWorking(game.IUniversalWorker worker)
        {
        }

        public override void CancelInteraction()
        {
        }

        public void OnClick()
        {
            // Clicks do nothing without a state or while the price carries a special-requirement
            // sprite.
            if (self.CurrentState == null || self.CurrentState.Price.SpecialRequirementsSprite != null)
                return;

            if (ClickCount == 0 &&
                !game.ResourseLevelManager.Instance.TryGetPrice(self.CurrentState.Price.Resources))
                return;

            if (ClickCount == 0)
                self.OnBubbleInfoUpdate.AddListener(BlockBubble);

            ++ClickCount;
            float f = ClickCount / (self.CurrentState.WorkTime + 1);
            // Progress reaches 1 on click number WorkTime + 1.
            if (f >= 1)
            {
                f = 1;
                ClickCount = 0;
                self.OnBubbleInfoUpdate.RemoveListener(BlockBubble);
            }


            self.OnStateProgress.Invoke(new EventInfo() { f = f });

            PlayClickFX();
            if (f >= 1)
            {
                TryStartTimeWork();
            }
        }

        protected virtual void BlockBubble(game.BubbleInfo Info)
        {
            // Active from the first paid click until completion, overwriting the bubble's
            // deltaTime.
            Info.deltaTime = 100000;
        }

        protected void PlayClickFX()
        {
            ClickFX.Play();
        }

        public override Vector3 GetWorkersOffset()
        {
            return Vector3.zero;
        }
    }
}
