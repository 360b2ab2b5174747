using game;
using UnityEngine;

namespace Interactable
{
    /// <summary>
    /// Trims an object's state list to the upgrade count that the level config gives for its type,
    /// then appends FinalState or adds FinalState's income to the last state, and removes itself.
    /// </summary>
    public class UpgradeLimiter : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private E_UPGRADE_TYPE type;

        [SerializeField]
        private State FinalState;

        [SerializeField]
        private bool AddFinalState = true;

        public void OnStartObject()
        {
            int count = CLevelConfig.Instance.GetUprgadeCountByType(type);
            var states = GetComponent<StateController>().States;
            if (states.Count > count)
            {
                // count+1 states are kept: a count of 2 with 5 states removes 2 and leaves 3.
                states.RemoveRange(count + 1, states.Count - count - 1);
            }

            if (AddFinalState)
            {
                states.Add(FinalState);
                // If FinalState is the only state, the object is advanced one stage at once.
                if (states.Count <= 1)
                {
                    GetComponent<InteractableObject>().StageProgress(1);
                }
            }
            else
            {
                states[states.Count - 1].Incom.Resources += FinalState.Incom.Resources;
            }
            Destroy(this);
        }
    }
}
