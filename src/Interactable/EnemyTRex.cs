/*
 * T-Rex that blocks a road until two triggers send it away. Before the first trigger, it roars
 * whenever a worker other than a Ratatosk is scared inside its threat zone. The triggers fly it to
 * RoadPoints[1] and then to RoadPoints[2], and arriving at point 1 advances the object's stage.
 * When a fight starts, the Ratatosk runs back and forth as a distraction; afterwards it is scared
 * off and the state's progress is reset.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Interactable
{
    public class EnemyTRex : EnemyStand
    {
        protected static int trigerRoar = Animator.StringToHash("Roar");

        [SerializeField]
        private Collider _threatZone;

        private List<game.Point> RoadPoints = new List<game.Point>();
        private bool isFirstTrigger = false;
        private bool isSecondTrigger = false;
        private bool isDistract = false;
        private bool isScare = false;

        public override void OnStartObject()
        {
            base.OnStartObject();
            Self.OnHandleInteraction.AddListener(OnHandleInteraction);
            var startPoint = transform.Find("StartRotation");
            // Unlike EnemyStand, this requires a StartRotation child.
            NextDirection(startPoint.position, true);

            
            var graphComponent = GetComponent<game.Graph>();
            for (var i = 0; i < graphComponent.points.Count; i++)
            {
                // Graph vertices become world positions snapped to the nearest waypoints; indices
                // 0 to 2 are used below.
                RoadPoints.Add(game.CWaypoints.Instance.GetNearPoint(graphComponent.transform.TransformPoint(graphComponent.points[i].point)));
            }
        }
        protected override void OnResetObject(EventInfo info)
        {
        }
        private void OnHandleInteraction(EventInfo info)
        {
            if (!info.isAllTrue)
            {
                return;
            }
        }

        private void Start()
        {
        }

        public override void Defeat()
        {
        }

        public void SetFirtstTrigger()
        {
            if (isFirstTrigger)
            {
                return;
            }
            isFirstTrigger = true;
            MoveTRex();

        }
        public void SetSecondTrigger()
        {
            if (isSecondTrigger)
            {
                return;
            }
            isSecondTrigger = true;
            MoveTRex();
        }
        public void Move(int index)
        {
            StateMashine.SetTrigger(trigerGo);
            // Clearing isDistract ends any running RatatoskRun loop after its current wait.
            isDistract = false;
            FlyTo(RoadPoints[index]);
        }
        void MoveTRex()
        {
            // The second trigger alone only records itself; when the first arrives later, the
            // T-Rex goes straight to point 2.
            if (!isFirstTrigger)
            {
                return;
            }
            StateMashine.SetTrigger(trigerGo);
            isDistract = false;
            // Point 1 after the first trigger, point 2 once both have fired.
            FlyTo(RoadPoints[!isSecondTrigger ? 1: 2]);
        }
        protected override void Arrived()
        {
            StateMashine.SetTrigger(trigerStop);
            // Stage progress counts when point 1 is either end of the current leg.
            if(RoadPoints[1] == lastRoadPoint || RoadPoints[1] == nextRoadPoint)
            {
                Self.StageProgress(1);
            }
        }

        protected void Update()
        {
            // Once the first trigger fires or a distraction runs, it stops scaring workers.
            if(isFirstTrigger || isDistract)
            {
                return;
            }

            // Sum visits every worker, so each one in the zone gets TryScareMe even after one has
            // been scared; a single success is enough to roar.
            if (game.CUnitController.GetWorkersInZone(_threatZone.bounds).
                Where(w => w.hero_type != game.E_PEOPLE_TYPE.E_RATATOSK).Sum(worker =>
                {
                    if (worker.TryScareMe())
                    {
                        return 1;
                    }
                    return 0;
                }) > 0)
            {
                StateMashine.SetTrigger(trigerRoar);
            }
        }

        public override void FightWith(game.IUniversalWorker hero)
        {
            StateMashine.SetTrigger(trigerFight);
            var ratatosk = (game.CWorker)hero;
            StartCoroutine(RatatoskRun(ratatosk));
        }

        IEnumerator RatatoskRun(game.CWorker ratatosk)
        {
            isDistract = true;
            var leftPoint = ratatosk.lastRoadPoint;
            var rightPoint = RoadPoints[0];
            // Example: after 1.1 s the Ratatosk runs between its last road point and RoadPoints[0]
            // at speed 4, one leg per second. It does so for up to 12 round trips, about 25 s,
            // unless isDistract is cleared first.
            ratatosk.speed  = 4;
            ratatosk.MoveTo(rightPoint);
            yield return new WaitForSeconds(1.1f);
            for (int i = 0; i < 12; i++)
            {
                ratatosk.MoveTo(leftPoint);
                yield return new WaitForSeconds(1);
                if(isDistract == false)
                {
                    break;
                }
                ratatosk.MoveTo(rightPoint);
                yield return new WaitForSeconds(1);
                if (isDistract == false)
                {
                    break;
                }
            }
            ratatosk.ScareMe();
            // Afterwards the Ratatosk is scared off and the state's progress is reset, with the
            // time bar refilled.
            Self.stateController.CurrentState.Progres = 0;
            transform.GetComponentInChildren<game.CTimeBar>(true).SetFilling(1);
            // The roar happens only when the full run ended with no move interrupting it.
            if (isDistract)
            {
                StateMashine.SetTrigger(trigerRoar);
            }
            StateMashine.ResetTrigger(trigerFight);

            isDistract = false;
        }

    }
}
