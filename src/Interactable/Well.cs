using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    /// <summary>
    /// At Start, blocks every BlockSpecRes whose position lies inside the child "Area" collider,
    /// and frees them all whenever the well's state changes.
    /// </summary>
    public class Well : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private Sprite BlockSprite;

        [SerializeField]
        private List<BlockSpecRes> dependentObjects = new List<BlockSpecRes>();

        public void OnStartObject()
        {
        }

        void Start()
        {
            dependentObjects.AddRange(FindObjectsOfType<BlockSpecRes>());
            var area = transform.Find("Area").GetComponent<Collider2D>();
            // The collider is switched on just for the overlap test and off again afterwards.
            area.enabled = true;
            dependentObjects.RemoveAll(o => !area.OverlapPoint(o.transform.position));
            area.enabled = false;

            dependentObjects.ForEach(o => o.BlockObject(BlockSprite));
            // Every state change frees all the blocked objects, not only the first one.
            GetComponent<InteractableObject>().OnStateChange.AddListener(FixWhell);
        }

        void FixWhell(EventInfo info)
        {
            dependentObjects.ForEach(o => o.FreeObject());
        }
    }

}
