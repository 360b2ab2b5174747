/*
 * Patrolling enemy that stays hidden until its EnemyBase calls ActivateEnemy, then walks the
 * shared Waypoints list. Patrol is an iterator stepped by hand: StartPatrol issues the first move,
 * and each Arrived advances it by one move a frame later. A satisfied interaction halts the walk
 * and a cancelled one resumes it, while every frame the workers inside the radar zone are asked to
 * take fright. On defeat it plays the death trigger, hides and hands itself back to EnemyBase so
 * it can be released again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Interactable
{
    public class Enemy : EnemyStand
    {
        private Collider _threatZone;
        public List<game.Point> Waypoints { get; set; }
        /// <summary>
        /// Besides the base field, the setter records the point as the object's PlacePos.
        /// </summary>
        public override game.Point lastRoadPoint { protected set { base.lastRoadPoint = value; Self.PlacePos = value; } }
        /// <summary>
        /// Non-null while a patrol is running; the two-point walk clears it when done.
        /// </summary>
        protected IEnumerator _Patrol;

        private int _patrolIndex;

        public override void OnStartObject()
        {
            base.OnStartObject();
            // Without a radar_zone child, the field stays null and Update scares nobody.
            _threatZone = this.transform.Find("radar_zone")?.GetComponent<Collider>();
            Self.OnHandleInteraction.AddListener(OnHandleInteraction);
            NextDirection(transform.position + Vector3.left, true);
            // Faces left and stays inactive until ActivateEnemy.
            gameObject.SetActive(false);
        }
        protected override void OnResetObject(EventInfo info)
        {
            // A cancelled interaction resumes movement only if a patrol has begun.
            if (_Patrol != null)
            {
                StateMashine.SetTrigger(trigerGo);
                PauseMove();
            }
        }
        private void OnHandleInteraction(EventInfo info)
        {
            // Only a fully satisfied interaction halts the patrol.
            if (!info.isAllTrue)
            {
                return;
            }

            if (_Patrol != null)
            {
                StateMashine.SetTrigger(trigerStop);
                PauseMove(true);
            }
        }

        private void Start()
        {
        }

        public void ActivateEnemy()
        {
            // An active enemy is already patrolling, so repeated calls do nothing.
            if (gameObject.activeSelf)
            {
                return;
            }
            if (Waypoints != null)
            {
                SetCurrentPosition(Waypoints[0]);
            }
            gameObject.SetActive(true);
            StartPatrol();
        }

        public override void Defeat()
        {
            base.Defeat();
            StartCoroutine(DestroyEnemy());
        }

        internal bool IsAlive()
        {
            return gameObject.activeSelf;
        }

        protected virtual IEnumerator DestroyEnemy()
        {
            StateMashine.SetTrigger(trigerDead);
            yield return null;
            var clip = StateMashine.GetCurrentAnimatorStateInfo(0);
            var clipLenth = clip.length / (clip.speed * clip.speedMultiplier);
            StateMashine.SetTrigger(trigerStop);
            // Facing is reset and the object hidden, so on reuse ActivateEnemy moves it back to
            // Waypoints[0].
            NextDirection(transform.position + Vector3.left, true);
            gameObject.SetActive(false);
            EnemyBase.DestroyEnemy(this);
        }

        public void StartPatrol()
        {
            _Patrol = Patrol();
            // Running to the first yield issues the first MoveToPoint.
            _Patrol.MoveNext();
        }

        protected override void Arrived()
        {
            // Arrived is called from inside the move that has just ended, which would go on to
            // consume a new road; the next leg starts a frame later, once that move is over.
            StartCoroutine(NextLeg());
        }

        private IEnumerator NextLeg()
        {
            yield return null;
            _Patrol.MoveNext();
        }

        IEnumerator Patrol()
        {
            // With fewer than two points there is nowhere to go.
            if(Waypoints == null || Waypoints.Count < 2)
            {
                yield break;
            }
            StateMashine.SetTrigger(trigerGo);
            if (Waypoints.Count == 2)
            {
                // A two-point path is a single move; the next step stops the animation and ends
                // the patrol.
                MoveToPoint(Waypoints[1]);
                yield return null;
                StateMashine.SetTrigger(trigerStop);
                _Patrol = null;
                yield break;
            }

            int moveIndex = 1;
            // Example with points A,B,C,D,B: cycleIndex is 4, so the walk goes B,C,D,B and then
            // resumes at index 2 with C,D,B forever. With A,B,C,D there is no cycle: B,C,D
            // forward, then C,B back, then C,D forward again, never returning to A.
            int cycleIndex = GetCycleIndex(Waypoints);
            while (true)
            {
                for (; moveIndex < Waypoints.Count; moveIndex++)
                {
                    MoveToPoint(Waypoints[moveIndex]);
                    yield return null;
                }
                // When the path loops back to point 1 the walk goes round again from the point
                // after it; otherwise it retraces the path back down to point 1 and goes forward again.
                if(cycleIndex > 0)
                {
                    moveIndex = 2;
                }
                else
                {
                    moveIndex = Waypoints.Count - 2;
                    for (; moveIndex > 0; moveIndex--)
                    {
                        MoveToPoint(Waypoints[moveIndex]);
                        yield return null;
                    }
                    moveIndex = 2;
                }
            }
        }

        /// <summary>
        /// Returns the last index from 2 onward whose point equals (==) point 1, or -1 if there is
        /// none.
        /// </summary>
        private int GetCycleIndex(List<game.Point> waypoints)
        {
            int index = 1;
            for (int i = 2; i < waypoints.Count; i++)
            {
                if (waypoints[i] == waypoints[1])
                {
                    index = i;
                }
            }
            if(index <= 1)
            {
                return -1;
            }
            return index;
        }

        protected void MoveToPoint(game.Point waypoint)
        {
            // EnemyStand.OnStartObject sets isFly, so flying is the default here.
            if (isFly)
            {
                FlyTo(waypoint);
            }
            else
            {
                MoveMaxTo(waypoint);
            }
        }

        protected void Update()
        {
            base.Update();
            if (_threatZone != null && IsAlive())
            {
                // Each frame, every worker within the zone's bounds is asked to take fright from
                // this enemy's worker controller.
                game.CUnitController.GetWorkersInZone(_threatZone.bounds).ForEach(delegate (game.CWorker worker)
                {
                    worker.TryScareMe(Self.workerController);
                });
            }
        }
    }
}
