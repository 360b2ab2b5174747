/*
 * Keeps the bubble behaviour but never calls HandleInteraction, and a right release always cancels
 * through WorkerController, with no progress check or automatic disabling.
 */
using UnityEngine;

namespace Interactable
{
    public class InteractionControllerRedirect : InteractionController
    {
        protected override void AddListnerByDefault()
        {
            MouseEnterInteraction.AddListener(ShowBubble);
            MouseLeftDownInteraction.AddListener(HideBubble);
            MouseRightDownInteraction.AddListener(this.GetComponent<WorkerController>().CancelInteraction);
            MouseExitInteraction.AddListener(HideBubble);
        }
    }
}
