/*
 * Coordinates a raven boss through parallel lists, where holdersRaven[i] and holdersSwitcher[i]
 * describe the same spot. A SetRaven call either finishes the fight, when four holders report
 * state index -1, or shows ravens at up to two other holders.
 */
using System.Collections.Generic;
using UnityEngine;
using Interactable;

public class RavenBoss : MonoBehaviour
{
    [SerializeField] private Dictionary<InteractableObject, RavenSwitcher> holders = new Dictionary<InteractableObject, RavenSwitcher>();
    [SerializeField] private List<InteractableObject> holdersRaven = new List<InteractableObject>();
    [SerializeField] private List<RavenSwitcher> holdersSwitcher = new List<RavenSwitcher>();
    private bool isWork;
    public void SetRaven(InteractableObject arena)
    {
        if (isWork) return;

        int holdersFreeToActivate = 2;
        if (CheckLastRaven(arena))
        {
            return;
        }
        for (int i = 0; i < holdersRaven.Count; ++i)
        {
            if (holdersFreeToActivate == 0)
                break;
            // A holder qualifies only if its raven is not shown yet, it is in state 1, it is not
            // the arena and no work is running on it. Its collider is switched off while the raven
            // is up.
            if (!holdersSwitcher[i]._isTurn && holdersRaven[i].stateController.currentStateIndex == 1 && arena != holdersRaven[i] && !holdersRaven[i].IsWorkInProgress)
            {
                holdersSwitcher[i].TurnOnRaven(true);
                holdersRaven[i].GetComponent<Collider2D>().enabled = false;
                holdersFreeToActivate--;
            }
        }
    }
    private bool CheckLastRaven(InteractableObject arena)
    {
        int res = 0;
        for (int i = 0; i < holdersRaven.Count; ++i)
        {
            if (holdersRaven[i].stateController.currentStateIndex == -1)
                res++;
        }
        // Four finished holders end the fight: the arena's work is shortened to 0.1 seconds and
        // started, and isWork stops any later SetRaven call.
        if (res == 4)
        {
            isWork = true;
            arena.stateController.CurrentState.WorkTime = 0.1f;
            arena.workerController.StartWork();
            arena.GetComponent<Collider2D>().enabled = false;
            // IndexOf requires the arena to be in holdersRaven.
            holdersSwitcher[holdersRaven.IndexOf(arena)].TurnEffect();
            return true;
        }
        return false;
    }
}
