/*
 * Specialises Fog into a forest whose trees are worked one at a time, reusing TreeCount as the
 * number of alive trees not yet handed out. After Fog's Start spawns the trees, they are sorted
 * nearest-first to the anchor point, so clicks pick the closest alive tree. Click hands out work,
 * RightClick takes it back and ActivateAllTree calls StartWork on idle trees that are not alive,
 * each adjusting TreeCount; the bubble handler shows that count with the first alive tree's income
 * and price.
 */
using System.Linq;
using UnityEngine;

namespace Interactable {
    public class Forest : Fog {
        private readonly string ActiveStateName = "Alive";

        public override void OnStartObject() {
            base.OnStartObject();
            self.mainImage.GetComponent<SpriteRenderer>().enabled = false;
        }

        protected void Start() {
            // Fog's Start is called explicitly first so Trees is filled before it is filtered and
            // sorted.
            base.Start();
            Vector2 position = this.self.PlacePos.neighbours[0].position;
            this.Trees.ForEach(t => t.GetComponentInChildren<Collider2D>().enabled = false);
            this.Trees = this.Trees.OrderBy(t => ((Vector2)t.transform.position - position).sqrMagnitude).ToList();
            TreeCount = GetActiveTreeCount();
        }

        private int GetActiveTreeCount(){
            return Trees.Count(t => t.CurrentState.StateName == this.ActiveStateName);
        }

        protected override void BubbleInfoAdd(game.BubbleInfo Info){
            if (TreeCount <= 0){
                Info.needWorkers = game.ResourceList.EmptyResourceList;
                Info.bigSprite = self.CurrentState.StateSprite;

                return;
            }

            // Precondition: while TreeCount is above zero at least one tree must be alive, or
            // First throws.
            var activeTree = Trees.First(t => t.CurrentState.StateName == this.ActiveStateName);
            Info.incomRes = activeTree.CurrentState.Incom.Resources;
            Info.needRes = activeTree.CurrentState.Price.Resources;
            Info.timesLeft = TreeCount;
            Info.bigSprite = null;
        }

        public void Click(){
            int i = 0;
            foreach (InteractableObject tree in Trees){
                if (tree.CurrentState.StateName != ActiveStateName) continue;
                if (tree.IsWorkTarget || tree.IsWorkInProgress){
                    i++;
                    // Up to two busy alive trees are passed over; meeting a third ends the click
                    // with nothing handed out. Example: busy, busy, free hands out the third tree.
                    if (i < 3) continue;
                    return;
                }
                
                tree.HandleInteraction();
                TreeCount--;
                return;
            }
        }

        public void RightClick(){
            foreach (InteractableObject tree in Trees){
                if (tree.CurrentState.StateName != ActiveStateName) continue;
                if (tree.IsWorkTarget || tree.IsWorkInProgress){
                    tree.workerController.CancelInteraction();
                    // Stops at the first cancelled tree that no longer reports work in progress; a
                    // tree still in progress is passed and the search continues.
                    if (!tree.IsWorkInProgress){
                        TreeCount++;
                        return;
                    }
                }
            }
        }

        public void ActivateAllTree(){
            foreach (InteractableObject tree in Trees) {
                if (tree.CurrentState.StateName == ActiveStateName || tree.IsWorkTarget || tree.IsWorkInProgress) continue;
                
                tree.workerController.StartWork();
                TreeCount++;
            }
        }
    }
}
