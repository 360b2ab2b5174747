/*
 * Makes a dropped income object collect itself. After LiveTime seconds it triggers its own
 * interaction. On the state change that follows, or on one caused earlier, it stops that timer and
 * gives its resources to the resource manager at its position.
 */
using System.Collections;
using game;
using UnityEngine;

namespace Interactable {

    public class GetIncomController : MonoBehaviour
    {
        [SerializeField]
        private float LiveTime = 5f;

        private InteractableObject self;

        internal void Awake()
        {
            self = GetComponent<InteractableObject>();
            self.BeforStateChange.AddListener(BeforStateChange);
            StartCoroutine(Live(LiveTime));
        }

        private IEnumerator Live(float liveTime)
        {
            yield return new WaitForSeconds(liveTime);
            self.HandleInteraction();
        }

        private void BeforStateChange(EventInfo info)
        {
            // Stopping the Live timer keeps a pickup made before the timeout from triggering a
            // second interaction later.
            StopAllCoroutines();
            ResourseLevelManager.Instance.AddResource(self.CurrentState.Incom.Resources, transform.position);
        }
    }

}
