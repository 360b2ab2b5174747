/*
 * A retreating flyer whose path is rewritten to two points: itself and a cage. After each fight it
 * flies to the other point, with the cage collider enabled in flight. Arriving at the cage while
 * its state is named Set makes it bite and wait. Ending the cage's interaction then kills it,
 * which replaces the usual Defeat.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Interactable
{
    public class FlyBossEnemy : RetreatingEnemy
    {
        [SerializeField]
        private InteractableObject cage;
        protected static int trigerBite = Animator.StringToHash("Bite");
        public override void OnStartObject()
        {
            // Vertices are in local space: zero is the enemy's start, and the second is the cage's
            // position converted through InverseTransformPoint.
            var points = GetComponent<game.Graph>().points;
            points.Clear();
            points.Add(new game.GraphVertice() {
                point = Vector3.zero,
            });
            points.Add(new game.GraphVertice() {
                point = transform.InverseTransformPoint(cage.transform.position)
            });
            base.OnStartObject();
            Self.stateController.CycleIndex = 0;
            
            // Moving the cage under this object's parent stops it from following this transform
            // while the enemy flies.
            cage.transform.parent = transform.parent;
        }
        protected override void Fly(int direction)
        {
            
            cage.GetComponent<Collider2D>().enabled = true;
            base.Fly(direction);
        }
        protected override void OnEndFight()
        {
            // From the cage (index above 0) it returns with -1; otherwise it heads out with +1.
            Fly(curentIndex > 0 ? -1 : 1);
        }

        
        protected override void OnEndFly()
        {
            if(curentIndex == 1)
            {
                cage.GetComponent<Collider2D>().enabled = false;
            }
            if(curentIndex == 1 && cage.CurrentState.StateName == "Set")
            {
                OnTrapSet();
                return;
            }

            base.OnEndFly();
        }

        private void OnTrapSet()
        {
            cage.GetComponent<Collider2D>().enabled = true;
            cage.CurrentState.interaction.EndInteraction.AddListener(Trapped);
            // Clearing the sprite drops the special-requirement icon from the cage's price.
            cage.CurrentState.Price.SpecialRequirementsSprite = null;
            StateMashine.SetTrigger(trigerBite);
            StartCoroutine(Rotator.rotationTo(transform.position + new Vector3(-1, -1)));
            
        }
        private void Trapped()
        {
            StateMashine.SetTrigger(trigerDead);
            StartCoroutine(Rotator.rotationTo(transform.position + Vector3.down));
        }

        public override void Defeat(){}
    }
}
