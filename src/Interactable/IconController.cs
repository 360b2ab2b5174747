/*
 * Shows a green or red icon over an interactable, depending on whether the current state's price
 * and required workers are available. It listens to the object's state events and to the global
 * resource and worker count events. Each handler recomputes one flag and recolours the icon, and
 * the time bar follows state progress.
 */
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    public class IconController : MonoBehaviour
    {
        InteractableObject self;

        [SerializeField]
        private E_PEOPLE_TYPE type;
        
        [SerializeField]
        private Sprite FirstGreenSprite;
        [SerializeField]
        private Sprite FirstRedSprite;
        [SerializeField]
        private Sprite SecondGreenSprite;
        [SerializeField]
        private Sprite SecondRedSprite;

        SpriteRenderer  icon;
        CTimeBar        timebar;

        private Color GrayColor = new Color(1,1,1,0.5f);
        private Color WhiteColor = Color.white;

        private bool isResourcesEnough;
        private bool isWorkersEnough;
        

        internal void Start()
        {
            icon = GetComponent<SpriteRenderer>();
            timebar = GetComponentInChildren<CTimeBar>(true);
            
            self = GetComponentInParent<InteractableObject>();
            self.OnStateProgress.AddListener(OnStateProgress);
            self.OnStateChange.AddListener(OnStateChange);

            ResourseLevelManager.Instance.OnResourceCountChange.AddListener(OnResChange);
            CUnitController.OnWorkerCountChange.AddListener(OnWorkerChange);

            // Undoes a mirrored parent scale so the icon is not drawn flipped.
            if (transform.lossyScale.x < 0)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
            }

            if (self.CurrentState == null)
            {
                gameObject.SetActive(false);
                return;
            }
            // A default EventInfo performs the first refresh.
            OnStateChange(new EventInfo());
        }

        private void SetIconColor()
        {
            // Recolours only while a sprite is set, so an icon blanked for a mismatched worker
            // type stays blank on later events.
            if(icon.sprite != null)
                icon.sprite = isResourcesEnough && isWorkersEnough ? FirstGreenSprite : FirstRedSprite;
        }
        
        private void OnWorkerChange()
        {
            if (self.CurrentState == null)
            {
                icon.enabled = false;
                return;
            }
            
            var requiredWorkers = self.CurrentState.RequiredWorkers;
            List<E_PEOPLE_TYPE> workerTypes = new List<E_PEOPLE_TYPE>(requiredWorkers.Count);
            foreach (var requiredWorker in requiredWorkers)
            {
                workerTypes.Add(requiredWorker.workerType);
            }

            // Every worker type that the state requires is checked.
            isWorkersEnough = CUnitController.HeroesExist(workerTypes);
            SetIconColor();
        }
        
        private void OnResChange()
        {
            if (self.CurrentState == null)
            {
                icon.enabled = false;
                return;
            }
            
            // Under a discount, availability is tested against half the price.
            isResourcesEnough = CLevelController.Instance.Discount ? ResourseLevelManager.Instance.EnoughResources(StateController.GetHalfPrice(self.CurrentState.Price.Resources), false)
                    : ResourseLevelManager.Instance.EnoughResources(self.CurrentState.Price.Resources, false);
            SetIconColor();
        }

        void OnStateChange(EventInfo info)
        {
            if (self.CurrentState == null)
            {
                icon.enabled = false;
                return;
            }
            
            // Either condition overwrites the first pair with the second, so the switch to the
            // second sprites cannot be undone.
            if ((info.i > 0 && info.f == 0) || info.f == 1 )
            {
                FirstGreenSprite = SecondGreenSprite;
                FirstRedSprite = SecondRedSprite;
            }
            icon.sprite = FirstGreenSprite;
            
            var requiredWorkers = self.CurrentState.RequiredWorkers;
            // Icons of a specific type show only if that type leads the list.
            if (type != E_PEOPLE_TYPE.E_WORKER && (requiredWorkers.Count == 0 || type != requiredWorkers[0].workerType))
            {
                icon.sprite = null;
                return;
            }

            // Both flags are recomputed because the new state has its own price and workers.
            OnWorkerChange();
            OnResChange();
        }

        void OnStateProgress(EventInfo info)
        {
            if (timebar)
            {
                timebar.SetFilling(info.f);
            }
        }
    }
}
