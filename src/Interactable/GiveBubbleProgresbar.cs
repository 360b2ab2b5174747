/*
 * Shows another object's state progress as a load bar in this object's bubble.
 */
using UnityEngine;
using game;

namespace Interactable {
    public class GiveBubbleProgresbar : MonoBehaviour, IObjectComponent {
        [SerializeField]
        private InteractableObject targetObject;
        private InteractableObject self;
        /// <summary>
        /// -1 marks that no progress has arrived yet; the bubble gets no load bar until one does.
        /// </summary>
        private float progres = -1f;

        public void OnStartObject(){
            self = GetComponent<InteractableObject>();
            self.OnBubbleInfoUpdate.AddListener(OnBubbleInfoUpdate);
            targetObject.OnStateProgress.AddListener(i => { progres = i.f; });
        }

        private void OnBubbleInfoUpdate(BubbleInfo info){
            // The lambda reads the field each time it is called, so later progress events show
            // without another bubble update.
            if(progres >=0)
                info.getLoad = () => progres;
        }
    }
}
