/*
 * Builds a cluster of tree objects around this object and, once the object has run out of states,
 * fades them all away. OnStartObject must run before Start, because Start reads the owning
 * InteractableObject that it stores. Start turns each stored local position into a spawned tree
 * plus two waypoint leaves hung off the first neighbour of the owner's place point. When the state
 * change handler sees no current state, it disables interaction and starts one fade coroutine per
 * tree in random order, staggered by a few frames.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;

namespace Interactable {
    public class Fog : MonoBehaviour, IObjectComponent {
        [SerializeField] 
        [HideInInspector] 
        protected int TreeCount = 1;

        protected InteractableObject self;
        protected List<InteractableObject> Trees = new List<InteractableObject>();
        [SerializeField] 
        [HideInInspector]
        private List<Vector3> TreePositions;
        [SerializeField] 
        private InteractableObject TreePrefab;
        public virtual void OnStartObject(){
            self = GetComponentInParent<InteractableObject>();
            self.OnBubbleInfoUpdate.AddListener(BubbleInfoAdd);
            self.OnStateChange.AddListener(OnObjectStagesComplete);
        }

        protected void Start(){
            // Assumes the place point has at least one neighbour; that neighbour anchors the
            // waypoints of every tree.
            Point mainPoint = self.PlacePos.neighbours[0];
            // A half-unit step from the place point toward the anchor, used to offset each tree's
            // first leaf.
            Vector3 rightVector = (mainPoint.position - self.PlacePos.position).normalized * .5f;
            Transform Holder = new GameObject().transform;
            Holder.name = "TreeHolder";
            Holder.parent = transform;
            Holder.localPosition = Vector3.zero;
            GetComponent<PolygonCollider2D>();
            foreach (Vector3 position in TreePositions){
                Vector3 positionNew = transform.TransformPoint(position);
                positionNew.z = 0;
                // Two leaves per tree: an offset leaf attached to the anchor, then a leaf at the
                // tree itself attached to that offset leaf.
                Point leaf = CWaypoints.Instance.AddLeaf(mainPoint, positionNew + rightVector);
                CWaypoints.Instance.AddLeaf(leaf, positionNew);
                InteractableObject Tree = Instantiate(TreePrefab, Holder.TransformPoint(position), Quaternion.identity, Holder);
                Trees.Add(Tree);
                Tree.OnLevelStart();
            }
        }

        protected virtual void BubbleInfoAdd(BubbleInfo Info){
            Info.timesLeft = 0;
        }

        internal virtual void OnObjectStagesComplete(EventInfo Info){
            // A remaining state means the object is not finished, so only a change that leaves no
            // state clears the fog.
            if (self.CurrentState != null)
                return;
            self.GetComponent<InteractionController>().IsInteractionDisabled = true;
            StartCoroutine(ClearAllFog());
        }

        private IEnumerator ClearAllFog(){
            foreach (InteractableObject fog in Trees.OrderBy(_ => Guid.NewGuid())){
                StartCoroutine(ClearFog(fog));
                // Random.Range with integer bounds excludes 10, so the wait is 0 to 9 frames; at 0
                // the next tree starts in the same frame.
                for (int i = UnityEngine.Random.Range(0, 10); i > 0; i--){
                    yield return null;
                }
            }
        }

        private IEnumerator ClearFog(InteractableObject fog){
            Vector3 startPosition = fog.transform.position;
            Vector3 endPosition = fog.transform.position + (Vector3)UnityEngine.Random.insideUnitCircle.normalized;
            var spriteRenderer = fog.GetComponentInChildren<SpriteRenderer>();
            Color startColor = spriteRenderer.color;
            Color endColor = startColor;
            endColor.a = 0;
            // t falls from 1 toward 0 by half the frame time, so the fade and the one-unit drift
            // take about two seconds, roughly 120 frames at 60 fps.
            for (float t = 1f; t > 0; t -= Time.deltaTime / 2f){
                spriteRenderer.color = Color.Lerp(endColor, startColor, t);
                fog.transform.position = Vector3.Lerp(endPosition, startPosition, t);
                yield return null;
            }

            // Snaps to the exact end values, because the loop exits once t drops to 0 or below
            // without drawing that frame.
            spriteRenderer.color = endColor;
            fog.transform.position = endPosition;
            fog.GetComponent<Collider2D>().enabled = false;
        }
    }
}
