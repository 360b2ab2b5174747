/*
 * Turns an income list into drop objects when its InteractableObject is about to change state.
 * Awake caches the object, subscribes to that event and creates a holder for the drops. The drop
 * coroutine splits each shown resource into piles of at most maxResInPile and spawns one drop per
 * pile, 0.2 seconds apart. Each drop jumps to a random point in a unit square on the side of this
 * object that faces the world origin. Subclasses override BeforStateChange and reuse DropAllIncom.
 */
using System.Collections;
using UnityEngine;
using game;

namespace Interactable {

    public class DropIncomController : MonoBehaviour
    {
        /// <summary>
        /// Largest amount in one drop; it is used as a divisor, so it must be nonzero.
        /// </summary>
        [SerializeField]
        private int maxResInPile = 10;

        protected InteractableObject self;
        private Transform DropHolder;

        internal void Awake()
        {
            self = GetComponent<InteractableObject>();
            self.BeforStateChange.AddListener(BeforStateChange);
            // The holder gets no parent, so its local position is its world position, and drops
            // parented to it do not follow this object.
            GameObject holder = new GameObject{name = "dropHolder"};
            DropHolder = holder.transform;
            DropHolder.localPosition = Vector3.zero;
        }

        internal virtual void BeforStateChange(EventInfo info)
        {
            StartCoroutine(DropAllIncom(self.CurrentState.Incom.Resources.Copy()));
        }

        protected IEnumerator DropAllIncom(ResourceList incom, bool isBonus = false)
        {
            Rect Delta = new Rect(0f,0f,1f,1f);
            // A centre of ±0.5 makes the unit rect span [0,1] or [-1,0] on each axis, toward the
            // origin; at x = 3 the centre is -0.5, so dx falls in [-1,0].
            Delta.center = new Vector2(transform.position.x < 0f ? 0.5f : -0.5f,transform.position.y < 0f ? 0.5f : -0.5f);
            
            foreach (var pair in incom)
            {
                if (ResourceList.IsNeedShow(pair.Key))
                {
                    // i runs from value/max down to 0: full piles while i > 0, then the remainder
                    // at i == 0. For example, 23 with max 10 gives 10, 10, 3. For an exact
                    // multiple the remainder is 0 and the amount check skips it.
                    for (int i = pair.Value/maxResInPile; i >= 0; i--)
                    {
                        int amount = (i > 0 ? maxResInPile : pair.Value % maxResInPile);
                        if (amount > 0)
                        {
                            InteractableObject drop = Instantiate(
                                ResourseLevelManager.Instance.DefaultDropRes,
                                transform.position + Vector3.back * 5f, Quaternion.identity, DropHolder);
                            drop.OnLevelStart();
                            var dx = Random.Range(Delta.xMin, Delta.xMax);
                            var dy = Random.Range(Delta.yMin, Delta.yMax);
                            drop.GetComponent<Moover>().Jumping(transform.position + new Vector3(dx,dy));
                            drop.CurrentState.Incom.Resources = new ResourceList(pair.Key, amount);
                            drop.GetComponentInChildren<SpriteRenderer>().sprite = pair.Key;
                            // For bonus gold, the first SpriteRenderer found takes the sprite of
                            // the second one in the children, so the drop prefab needs at least
                            // two.
                            if (isBonus && pair.Key.name.Contains("gold"))
                            { 
                                drop.GetComponentInChildren<SpriteRenderer>().sprite = 
                                    drop.GetComponentsInChildren<SpriteRenderer>()[1].sprite;
                            }
                            yield return new WaitForSeconds(0.2f);
                        }
                    }
                }
            }
        }
    }

}
