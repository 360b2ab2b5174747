/*
 * Locks an object until the player holds enough of one resource. On start it sums the income of
 * every blocker into a needed list, adds that list to the object's price and listens for resource
 * count changes. Each check writes a "have/need" label. Once the need is met, it stops listening,
 * clears the special requirement sprite, hides the label and shows the unlock visuals. Only the
 * first resource of the needed list is counted, and a later state change swaps the arrow for the
 * build effect.
 */
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.UI;

namespace Interactable {
    public class InteractableBlocker : MonoBehaviour, IObjectComponent {

        [SerializeField] 
        private Sprite blockSprite;

        [SerializeField] 
        protected List<InteractableObject> Blockers;
        
        protected ResourceList NeedRes = new ResourceList();
        protected Text text;
        protected InteractableObject Self;

        public void OnStartObject()
        {
            Self = GetComponent<InteractableObject>(); 
            
            foreach (var blocker in Blockers)
            {
                // Needs add up across blockers; two blockers that each yield 5 of one resource
                // need 10.
                NeedRes.AddResourceList(blocker.CurrentState.Incom.Resources);
            }
           
            Self.CurrentState.Price.Resources.AddResourceList(NeedRes);
            
            text = GetComponentInChildren<Text>();
            
            ResourseLevelManager.Instance.AddResource(new ResourceList(NeedRes.GetFirstResource(),0));

            ResourseLevelManager.Instance.OnResourceCountChange.AddListener(BlockCheck);
            
            // An immediate check lets a count that is already enough unlock at start, without
            // waiting for a change event.
            BlockCheck();
            
            Self.OnStateChange.AddListener(OnStateChange);
        }

        private void OnStateChange(EventInfo info)
        {
            // The object needs children named "Arrow" and "fx-build-up"; a missing one would leave
            // Find with nothing to activate.
            transform.Find("Arrow").gameObject.SetActive(false);
            transform.Find("fx-build-up").gameObject.SetActive(true);
        }

        private void BlockCheck()
        {
           var amount = ResourseLevelManager.Instance.GetInventoryObjectCount(NeedRes.GetFirstResource());
           text.text = $"{amount}/{NeedRes[NeedRes.GetFirstResource()]}";

           // Unlocks once the count held reaches the needed total shown; the listener is then
           // removed so this runs once.
           if (NeedRes[NeedRes.GetFirstResource()] <= amount)
           {
               ResourseLevelManager.Instance.OnResourceCountChange.RemoveListener(BlockCheck);
               Self.CurrentState.Price.SpecialRequirementsSprite = null;
               text.transform.parent.gameObject.SetActive(false);
               
               transform.Find("icon").gameObject.SetActive(true);
               transform.Find("GoldFX").gameObject.SetActive(true);
               transform.Find("Arrow").gameObject.SetActive(true);
           }
        }

        protected void OnMouseEnter()
        {
        }

        protected void OnMouseExit()
        {

        }
    }
}
