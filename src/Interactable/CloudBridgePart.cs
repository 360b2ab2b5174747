/*
 * Drops a bridge piece into place from 20 units above as its parent InteractableObject's state
 * progresses, carrying the objects held by the nearest waypoint along with it. After that, the
 * piece bobs on a damped spring, and each step on that waypoint pushes it down. OnStartObject must
 * set Self before the frame-end check in Start for the parent's progress to drive the drop. With
 * no parent, the piece skips the drop and springs at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class CloudBridgePart : MonoBehaviour, IObjectComponent
    {
        public bool IsStatic = false;
        /// <summary>
        /// Each waypoint object's offset from StartPosition, in the same order as Waypoint.objects,
        /// so SetPosition can pair them by index.
        /// </summary>
        private List<Vector3> ObjectOffsets = new List<Vector3>();
        private game.Point Waypoint;
        private Vector3 StartPosition;
        private float offset;
        private float v;
        private InteractableObject Self;

        protected IEnumerator Live;

        public void OnStartObject()
        {
            Self = GetComponentInParent<InteractableObject>();
            if (Self != null)
            {
                Self.OnStateProgress.AddListener(OnStateProgress);
            }
        }

        IEnumerator Start()
        {
            StartPosition = transform.position;
            // Depth is recomputed from height through PlaneAngle, so the piece's z depends only on
            // its y.
            StartPosition.z = game.CommonIncludes.PlaneAngle * StartPosition.y + 0.4f;
            transform.position = StartPosition;
            gameObject.layer = 0;
            // A random lag of up to 0.2 makes the pieces of one bridge land at slightly different
            // moments.
            offset = Random.Range(0f, 0.2f);
            Waypoint = game.CWaypoints.Instance.GetNearPoint(transform.position);
            foreach (var item in Waypoint.objects)
            {
                ObjectOffsets.Add(item.transform.position - StartPosition);
            }
            Waypoint.StepOn.AddListener(Bounce);
            yield return new WaitForEndOfFrame();
            if (Self != null)
            {
                SetPosition(Vector3.up * 20 + StartPosition);
            }
            else
            {
                StartCoroutine(LifeCycle());
            }
        }

        private void SetPosition(Vector3 pos)
        {
            transform.position = pos;
            for (int i = 0; i < Waypoint.objects.Count; i++)
            {
                Waypoint.objects[i].transform.position = ObjectOffsets[i] + pos;
            }
        }

        private void OnStateProgress(EventInfo info)
        {
            // Example: f = 0.5 and offset = 0.1 give p = 0.4, so the piece hangs 8 units up; once
            // f + offset reaches 1, it rests at StartPosition.
            float p = 1 - (info.f + offset);
            if (p > 0)
            {
                SetPosition(Vector3.up * 20 * p + StartPosition);
            }
            else
            {
                SetPosition(StartPosition);
            }
            // The spring starts only when progress is exactly 1.
            if (info.f == 1)
            {
                StartCoroutine(LifeCycle());
            }
        }

        public void Bounce(float f)
        {
            // Stepping on the waypoint knocks 0.3 off the velocity that LifeCycle integrates, so
            // each step dips the piece.
            v -= 0.3f;

        }

        protected virtual IEnumerator LifeCycle()
        {
            gameObject.layer = 8;
            float y = 0;
            float a = 0;
            while (true)
            {
                // A spring of stiffness 4.4 pulls towards y = 0, with 4% of the velocity lost each
                // frame; only this transform moves here, not the waypoint objects.
                a = -y * 4.4f;
                v += a * Time.deltaTime;
                v -= v * 0.04f;
                y += v * Time.deltaTime;
                transform.position = StartPosition + Vector3.up * y;
                yield return null;
            }

        }


    }
}
