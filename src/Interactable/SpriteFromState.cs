/*
 * Runs once at start and shows the first state's first income resource on every IncomRes renderer
 * and its first price resource on every NeedRes renderer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class SpriteFromState : MonoBehaviour, IObjectComponent
    {
        [SerializeField]
        private List<SpriteRenderer> IncomRes;
        [SerializeField]
        private List<SpriteRenderer> NeedRes;

        public void OnStartObject()
        {
            var state = GetComponent<StateController>().States[0];

            foreach (var rend in IncomRes)
            {
                rend.sprite = state.Incom.Resources.GetFirstResource();
            }
            foreach (var rend in NeedRes)
            {
                rend.sprite = state.Price.Resources.GetFirstResource();
            }


            // Nothing is left to do after setup, so the component removes itself.
            Destroy(this);

        }
    }
}
