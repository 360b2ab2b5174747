/*
 * Controls hero visuals for an object that teleports its required workers. On start it hooks the
 * last state's StartInteraction, so a value of 0 fires StartWorking with 0. GlueHeroesTo copies
 * each required worker's hero image onto a transport. TeleportAway shows the "Heroes" child for
 * 3.5 seconds, once per component. TeleportInGame hides the real heroes for 3.5 seconds and then
 * shows them again.
 */
using System.Collections;
using System.Collections.Generic;
using game;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{

    public class TeleportFeatures : MonoBehaviour, IObjectComponent
	{

	    private InteractableObject Self;
        [SerializeField] private UnityEventFloat StartWorking;
        
        private bool isTeleportAway = false;

        public void OnStartObject()
        {
			Self = GetComponent<InteractableObject>();
			// The listener goes on the last state in the controller's list, whatever state is
			// current when this runs.
			Self.stateController.States[Self.stateController.States.Count - 1].interaction.StartInteraction.AddListener((f) =>
			{
				if (f == 0) StartWorking.Invoke(0);
			});
        }

        public void GlueHeroesTo(Transform transport)
        {
            foreach (var worker in Self.CurrentState.RequiredWorkers)
            {
				// Passing true keeps the copy's world placement while parenting it to the
				// transport; the first holder then takes the second's texture, so the image needs
				// at least two holders.
				PropertyBlockHolder[] holders = Instantiate(CUnitController.GetHero(worker.workerType).transform.Find("image"), transport, true).GetComponentsInChildren<PropertyBlockHolder>();
				holders[0].MainTex = holders[1].MainTex;
            }
        }

        public void TeleportAway()
        {
            // The flag is never cleared, so only the first call starts the coroutine.
            if (isTeleportAway == true) return;
            isTeleportAway = true;
            StartCoroutine(Away(3.5f));
        }
        
        private IEnumerator Away(float waitTime)
        {
            var heroes = transform.Find("Heroes"); 
            if (heroes) heroes.gameObject.SetActive(true);

            // A wait of zero or less skips the pause, so the heroes are shown and hidden in the
            // same frame.
            if (waitTime > 0)
            {
                yield return new WaitForSeconds(waitTime);
            }
            
            if (heroes) heroes.gameObject.SetActive(false);
        }
        
        public void TeleportInGame()
        {
            StartCoroutine(In());
        }

        private IEnumerator In()
        {
            SetVisibility(false);
            yield return new WaitForSeconds(3.5f);
            SetVisibility(true);

        }

        private void SetVisibilityOff()
        {
            SetVisibility(false);
        }

        public void SetVisibility(bool visibility)
        {
            foreach (var worker in Self.CurrentState.RequiredWorkers)
            {
                var realHero = CUnitController.GetHero(worker.workerType); 
                realHero.transform.Find("image").gameObject.SetActive(visibility);
                realHero.SetVisible(visibility);
            }

        }
        
        
    }
}
