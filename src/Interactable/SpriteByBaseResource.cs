using System.Collections.Generic;
using game;
using UnityEngine;

namespace Interactable
{
    /// <summary>
    /// Runs once at start: it finds the first income resource of the first state in
    /// ResourceList.BaseResources and shows the sprite at the same index, so SpriteVariants must
    /// follow that order.
    /// </summary>
    public class SpriteByBaseResource : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private SpriteRenderer TargetRenderer;

        [SerializeField]
        private List<Sprite> SpriteVariants;

        public void OnStartObject()
        {
            var inc = GetComponent<StateController>().States[0].Incom.Resources.GetFirstResource();
            for (int i = 0; i < ResourceList.BaseResources.Length; i++)
            {
                if (ResourceList.BaseResources[i] == inc)
                {
                    TargetRenderer.sprite = SpriteVariants[i];
                }
            }
            // The component removes itself after the one pass.
            Destroy(this);
        }
    }
}
