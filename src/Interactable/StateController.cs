/*
 * Steps an object through its ordered State list and handles paying for each state. NextState
 * raises BeforStateChange, advances the index, wraps to CycleIndex after the last state while
 * raising OnObjectStatesComplete, then raises OnStateChange with the new index. A click first
 * passes CheckPrice, which can veto through isAllTrue, and then PayPrice deducts the full or
 * halved price. A cancel made before progress refunds the price. A progress report of exactly 1
 * finishes the state. OnStartObject must run first, since it caches the InteractableObject whose
 * events the other methods use.
 */
using game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    /// <summary>
    /// Receives each progress value through State.interaction.StartInteraction.
    /// </summary>
    [Serializable]
    public class UnityEventFloat : UnityEvent<float>
    {
    }
    public partial class StateController : MonoBehaviour
    {
        [SerializeField]
        internal List<State> states;
        public List<State> States { get => states; }
        /// <summary>
        /// A negative value means no state is left, and CurrentState is then null.
        /// </summary>
        internal int currentStateIndex = 0;
        [SerializeField]
        internal int CycleIndex = -1;

        InteractableObject self;
        bool isPricePayedWithDiscount = false;
        internal void OnStartObject()
        {
            self = GetComponent<InteractableObject>();
            self.OnCancelInteraction.AddListener(CancelInteraction);
            self.OnStateProgress.AddListener(CheckProgressStartEnd);
            self.OnBubbleInfoUpdate.AddListener(AddBubbleInfo);
            // Runs before the index moves, so the income banked is that of the state being left.
            self.BeforStateChange.AddListener(_ => ResourseLevelManager.Instance.AddHiddenResources(CurrentState.Incom.Resources));

            // For an object with a single state, a FinalFX child is switched on when that state's
            // interaction ends.
            if (states.Count == 1)
            {
                Transform FinalFX = transform.Find("FinalFX");
                if (FinalFX)
                {
                    CurrentState.interaction.EndInteraction.AddListener(() => FinalFX.gameObject.SetActive(true));
                }
            }


        }

        private void AddBubbleInfo(BubbleInfo info)
        {
            var s = CurrentState;
            if (s == null) return;
            // The price is shown only before payment, and halved while the level's discount is on.
            if (s.Progres == 0) info.needRes = CLevelController.Instance.Discount ? GetHalfPrice(s.Price.Resources) : s.Price.Resources;
            info.incomRes = s.Incom.Resources;
            info.hero = E_PEOPLE_TYPE.E_TIME;
            info.bigSprite = s.Price.SpecialRequirementsSprite;
        }

        /// <summary>
        /// StartInteraction receives every progress value. Only an exact 1 ends the state, clears
        /// its progress and advances.
        /// </summary>
        private void CheckProgressStartEnd(EventInfo info)
        {
            CurrentState.Progres = info.f;
            CurrentState.interaction.StartInteraction.Invoke(info.f);
            if (info.f == 1)
            {
                CurrentState.interaction.EndInteraction.Invoke();
                CurrentState.Progres = 0;
                NextState(1);
            }
        }

        /// <summary>
        /// Returns to the first state without raising any events.
        /// </summary>
        public void ResetMe()
        {
            currentStateIndex = 0;
            foreach (var state in states)
            {
                state.Progres = 0;
            }
        }
    }

    public partial class StateController
    {
        public virtual State CurrentState
        {
            get
            {
                if (currentStateIndex < 0)
                    return null;
                else
                    return states[currentStateIndex];
            }

        }


        public virtual void NextState(int i)
        {
            // This info goes only to BeforStateChange; OnStateChange receives a fresh one.
            EventInfo info = new EventInfo();
            self.BeforStateChange.Invoke(info);

            currentStateIndex++;
            // Example: with 3 states and CycleIndex -1, leaving index 2 gives 3, which becomes -1,
            // so the complete event fires and OnStateChange carries i = -1.
            if (currentStateIndex >= States.Count)
            {
                currentStateIndex = CycleIndex;
                self.OnObjectStatesComplete.Invoke(new EventInfo());
            }

            if (CurrentState != null)
                CurrentState.Progres = 0;

            info = new EventInfo { i = currentStateIndex };
            self.OnStateChange.Invoke(info);

            // Cleared so a cancel in the new state refunds the full price unless it was paid again
            // at a discount.
            isPricePayedWithDiscount = false;
        }

        /// <summary>
        /// Проверка хватает ли ресурсов для прохождения текущей стадии
        /// </summary>
        public void CheckPrice(EventInfo info)
        {
            // If an earlier check has already failed, the price is not checked and no deficit is
            // shown.
            if (!info.isAllTrue) return;

            // A state with a special-requirements sprite always fails here, so it cannot be paid
            // for by a click.
            bool noPriceSpesialRequirements = CurrentState.Price.SpecialRequirementsSprite == null;

            //if price payed allready this will fals
            if (CurrentState.Progres == 0)
            {
                var price = CurrentState.Price.Resources;
                if (CLevelController.Instance.Discount)
                {
                    price = GetHalfPrice(price);
                }
                noPriceSpesialRequirements = noPriceSpesialRequirements && ResourseLevelManager.Instance.EnoughResources(price, false);
            }

            info.isAllTrue &= noPriceSpesialRequirements;

            // The deficit sound and bubble are also triggered by the sprite case.
            if (!noPriceSpesialRequirements)
            {
                OnFailToMatchObjectStageRequirements();
            }
        }

        /// <summary>
        /// если цена не оплачена -> отнимает причину от запаса ресурсов
        /// </summary>
        public void PayPrice(EventInfo info)
        {
            if (!info.isAllTrue) return;
            // Runs after the OnHandleInteraction listeners, so they can still stop payment by
            // clearing isAllTrue.
            if (CurrentState.Progres > 0) return; //if price payed allready this will fals

            var price = CurrentState.Price.Resources;
            if (CLevelController.Instance.Discount)
            {
                price = GetHalfPrice(price);
                isPricePayedWithDiscount = true;
            }
            // Relies on CheckPrice having confirmed earlier that enough resources are available.
            ResourseLevelManager.Instance.TryGetPrice(price);

        }


        /// <summary>
        /// Subtracts the halved amount, which for integers rounds the result up: 5 becomes 3, 1
        /// stays 1, and 0 stays 0.
        /// </summary>
        public static ResourceList GetHalfPrice(ResourceList price)
        {
            var newPrice = price.Copy();
            foreach (var res in price.Keys)
            {
                newPrice[res] -= newPrice[res] / 2;
            }
            return newPrice;
        }
        private void OnFailToMatchObjectStageRequirements()
        {
            CLevelController.Instance.Bubble.NeedResourcesSound();
            CLevelController.Instance.Bubble.ShowDeficit();
        }

        /// <summary>
        /// если цена уже оплачена, но работа не начата -> возвращает цену в запас ресурсов
        /// </summary>
        private void CancelInteraction(EventInfo info)
        {
            // Refunds only before work starts, since progress above 0 means the work is under way.
            if (CurrentState.Progres > 0) return;//if price payed allready this will fals
            if (isPricePayedWithDiscount)
            {
                // Refunds the halved amount when that is what was paid.
                ResourseLevelManager.Instance.AddResource(GetHalfPrice(CurrentState.Price.Resources), transform.position, null);
                isPricePayedWithDiscount = false;
                return;
            }
            ResourseLevelManager.Instance.AddResource(CurrentState.Price.Resources, transform.position, null);
        }
    }
}
