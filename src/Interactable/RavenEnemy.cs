/*
 * When a state progress event arrives with f equal to 0, the raven fights whichever worker fills
 * its state's first required slot; with no worker it does nothing.
 */
using UnityEngine;
using Interactable;
using game;

namespace Interactable
{
    public class RavenEnemy : EnemyStand
    {
        protected override void OnStateProgress(EventInfo info)
        {
            if (info.f == 0)
            {
                IUniversalWorker worker = Self.CurrentState.RequiredWorkers[0].Worker;
                if (worker == null)
                {
                    return;
                }
                FightWith(worker);
            }
        }
    }
}
