/*
 * Base for enemies that fight workers at their post. OnStartObject wires it to its
 * InteractableObject: a cancelled interaction turns it to face down, and progress starting at zero
 * makes it face and attack the assigned worker. Completing every state defeats it, spawning the
 * level's death animation. It must run before anything uses StateMashine, which it takes from the
 * Animator under mainImage.
 */
using UnityEngine;

namespace Interactable
{
    public class EnemyStand : game.People, IObjectComponent
    {
        protected InteractableObject Self;
        protected Animator StateMashine;

        protected static int trigerStop = Animator.StringToHash("Stop");
        protected static int trigerGo = Animator.StringToHash("Move");
        protected static int trigerFight = Animator.StringToHash("Attack");
        protected static int trigerStopFight = Animator.StringToHash("LosingFight");
        /// <summary>
        /// Uses the same animator parameter as trigerStopFight, so both fire one trigger.
        /// </summary>
        protected static int trigerDead = Animator.StringToHash("LosingFight");
        protected static int floatDirection = Animator.StringToHash("Direction");

        public static readonly int AttackAction = Animator.StringToHash("attack");

        public virtual void OnStartObject()
        {
            // Subclasses that move read this to choose flying over walking.
            isFly = true;
            Self = GetComponent<InteractableObject>();
            Self.OnCancelInteraction.AddListener(OnResetObject);
            Self.OnObjectStatesComplete.AddListener(delegate (EventInfo i)
            {
                Defeat();
            });
            Self.OnStateProgress.AddListener(OnStateProgress);
            StateMashine = Self.mainImage.GetComponentInChildren<Animator>();
            rotationTransform = StateMashine.transform;
            
            // Base setup runs here, once rotationTransform is known, since this class's own Start
            // is empty.
            base.Start();
            Transform startPoint = transform.Find("StartRotation");
            if (startPoint)
            {
                NextDirection(startPoint.position, true); 
            }
            else
            {
                NextDirection(transform.position + Vector3.down, true);
            }
            

        }

        protected virtual void OnResetObject(EventInfo info)
        {
            NextDirection(transform.position + Vector3.down);
        }
        protected virtual void OnStateProgress(EventInfo info)
        {
            // Only the start of progress, f == 0, begins a fight.
            if (info.f == 0)
            {
                // Falls back to the worker assigned to the parent InteractableObject's current
                // state when this one has none.
                var hero = Self.CurrentState.RequiredWorkers[0].Worker;
                if (hero == null)
                {
                    hero = transform.parent.GetComponentInParent<InteractableObject>().CurrentState.RequiredWorkers[0].Worker;
                }
                FightWith(hero);
            }
        }
        
        private void Start()
        {
        }
        public virtual void FightWith(game.IUniversalWorker hero)
        {
            if (hero == null)
            {
                return;
            }
            NextDirection(hero.Position);
            StateMashine.SetTrigger(trigerFight);
        }
        public void FightTo(Transform to)
        {
            NextDirection(to.position);
            StateMashine.SetTrigger(trigerFight);
        }
        public virtual void Defeat()
        {
            GameObject.Instantiate(game.CLevelController.Instance.DeathEnemyAnimationPrefab).transform.position = transform.position;
        }
    }
}
