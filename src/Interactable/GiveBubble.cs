/*
 * Fills an object's info bubble with a current and a next text, chosen from a serialized list by a
 * clamped index, plus a fixed income sprite.
 */
using UnityEngine;
using game;

namespace Interactable {
    public class GiveBubble : MonoBehaviour, IObjectComponent {
        [SerializeField] 
        private string[] Texts = { "", "" };
        [SerializeField]
        private Sprite BuildingIncom;
        private int Index;
        private InteractableObject self;
        public void IndexUpdate(int inc){
            Index += inc;
            if (Index < 0){
                Index = 0;
                return;
            }

            // Keeps Index between 0 and Length minus 2 so Index + 1 stays valid; with 4 texts,
            // raising it past 2 leaves it at 2.
            if (Index >= Texts.Length - 1){
                Index = Texts.Length - 2;
            }
        }

        public void OnStartObject(){
            self = GetComponent<InteractableObject>();
            self.OnBubbleInfoUpdate.AddListener(OnBubbleInfoUpdate);
        }
        
        private void OnBubbleInfoUpdate(BubbleInfo info){
            info.buildingIncom = BuildingIncom;
            info.nowText = Texts[Index];
            info.afterText = Texts[Index + 1];
        }
    }
}
