/*
 * Finishes a level by deferring a step by 0.1 seconds. That step adds each hero that is present as
 * a required worker on the interactable's current state, runs that interaction, and then hides the
 * attached marker sprite. The workers are added before HandleInteraction so that the interaction
 * sees them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    public class FinishLevel : MonoBehaviour
    {
        private Interactable.InteractableObject _interactableObject;
        private void Awake()
        {
            _interactableObject = GetComponent<Interactable.InteractableObject>();
        }

        public void CompleteLevel()
        {
            StartCoroutine(CommonIncludes.DoAfterSeconds(0.1f, StartObjects));
        }

        void StartObjects()
        {
            FillEmptyFinish();
            _interactableObject.HandleInteraction();
            // The "marker_V(Clone)" child must exist, because Find returns null when it is absent.
            transform.Find("marker_V(Clone)").GetComponent<SpriteRenderer>().enabled = false;
        }

        void FillEmptyFinish()
        {
            var firstStateName = "";
            // The second underscore-separated part of the state name becomes the worker animation:
            // "finish_open" gives "open", and a name without an underscore leaves it empty.
            var list = _interactableObject.CurrentState.StateName.Split('_');
            if (list.Length > 1)
            {
                firstStateName = list[1];
            }

            var workers = _interactableObject.CurrentState.RequiredWorkers; 
            foreach (var type in new List<E_PEOPLE_TYPE> {E_PEOPLE_TYPE.E_HERO_BIG, E_PEOPLE_TYPE.E_HERO_SMALL, E_PEOPLE_TYPE.E_VALKYRIE, E_PEOPLE_TYPE.E_DRUID})
            {
                var unit = CUnitController.GetHero(type);
                // Heroes that GetHero does not return are skipped.
                if (unit != null)
                {
                    workers.Add(new Interactable.RequiredWorker
                    {
                        workerType = type,
                        Animation = firstStateName,
                    });
                }
            }
        }
    }
}
