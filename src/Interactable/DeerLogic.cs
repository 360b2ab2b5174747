/*
 * Moves a deer enemy along a road. Start turns each local point of the Graph on this object into
 * world space and snaps it to the nearest waypoint. MoveToPoint walks from the first road point to
 * the second with the isMove animation, and Arrived stops the animation and faces the
 * StartRotation child.
 */
using UnityEngine;

using System.Collections.Generic;

using game;


namespace Interactable
{
    public class DeerLogic : EnemyStand
    {
        [SerializeField] Graph graph = null;
        List<Point> RoadPoints = new List<Point>();

        Transform startRotation;
        static int move = Animator.StringToHash("isMove");
        [SerializeField] Animator deerAnimator;
        void Start()
        {
            startRotation = transform.Find("StartRotation");
            Graph currentGraph = GetComponent<Graph>();
            int count = currentGraph.points.Count;
            for (int i = 0; i < count; ++i)
            {
                RoadPoints.Add(CWaypoints.Instance.GetNearPoint(currentGraph.transform.TransformPoint(currentGraph.points[i].point)));
            }
        }

        public void MoveToPoint()
        {
            deerAnimator.SetBool(move, true);
            // Needs at least two road points.
            MoveFromTo(RoadPoints[0], RoadPoints[1]);
        }

        protected override void Arrived()
        {
            deerAnimator.SetBool(move, false);
            NextDirection(startRotation.position, false);
        }

    }
}
