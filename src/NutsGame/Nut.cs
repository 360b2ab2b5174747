/*
 * Models a nut in a catch game with one child object per stage, where only the current stage's
 * child is active. NextStage advances the nut as far as FALLING, and that stage turns on the
 * Animator and the downward motion in Update. A falling nut that touches a "ground" collider is
 * crushed; one that touches "nuts_catcher" is caught. Either way the matching event fires and the
 * object is destroyed after a delay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace NutsGame
{
    
    public class UnityNutEvent : UnityEvent<Nut>
    { }

    public class Nut : MonoBehaviour
    {
        /// <summary>
        /// Order matters: the values index the children in hierarchy order, and NextStage depends
        /// on FALLING coming right after RIPE.
        /// </summary>
        public enum Stages
        {
            BIG_BROWN,
            RIPE,
            FALLING,
            CRUSH,
            CATCH
        }

        public enum Types
        {
            COMMON,
            GOOD,
            BAD
        }

        /// <summary>
        /// Filled in Awake from the direct children; SetCurrentStage needs at least five, one for
        /// each stage.
        /// </summary>
        private readonly List<GameObject> _stagesObjects = new List<GameObject>();
        
        public UnityNutEvent OnNutCaughtEvent = new UnityNutEvent();
        public UnityNutEvent OnNutCrushedEvent = new UnityNutEvent();

        public Types Type;

        public float FallDownTime = 2f;

        /// <summary>
        /// Starts as BIG_BROWN, which is index 0, so the first child is the starting stage; Awake
        /// does not toggle any child.
        /// </summary>
        Stages CurrentStage;

        private float _acceleration;

        private float _velocity;

        private bool _isFalling;
        private float _afterCrushStayTime = 3f;

        public bool NextStage()
        {
           // Returns false from FALLING on, because CRUSH and CATCH are reached only through
           // collisions.
           if(CurrentStage >= Stages.FALLING)
               return false;
            
            SetCurrentStage(CurrentStage + 1);

            return true;
        }

        private void SetCurrentStage(Stages nextState)
        {
            _stagesObjects[(int) CurrentStage].SetActive(false);
            CurrentStage = nextState;
            _stagesObjects[(int) CurrentStage].SetActive(true);

            // Leaving FALLING stops both the motion in Update and the Animator.
            _isFalling = CurrentStage == Stages.FALLING;

            GetComponent<Animator>().enabled = _isFalling;
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            // Only a falling nut lands: one crushed or caught already stays as it is.
            if (!_isFalling)
                return;

            if (col.tag == "ground")
            {
                OnCrush();
            }
            else if (col.tag == "nuts_catcher")
            {
                OnCatch();
            }
        }

        private void OnCatch()
        {
            SetCurrentStage(Stages.CATCH);
            
            OnNutCaughtEvent.Invoke(this);

            StartCoroutine(OnCrushCoroutine());
        }
        
        private void OnCrush()
        {
            SetCurrentStage(Stages.CRUSH);
            
            OnNutCrushedEvent.Invoke(this);

            StartCoroutine(OnCrushCoroutine());
        }

        /// <summary>
        /// Caught and crushed nuts stay visible for the same time before removal.
        /// </summary>
        private System.Collections.IEnumerator OnCrushCoroutine()
        {
            yield return new WaitForSeconds(_afterCrushStayTime);
           
            Destroy(gameObject);
        }

        void Update()
        {
            if (!_isFalling)
                return;

            Fall();
        }

        void Fall()
        {
            var pos = transform.position;
            
            // One step of uniformly accelerated motion: with velocity 2, acceleration 4 and a step
            // of 0.1, the nut drops 0.2 + 0.02 = 0.22 and the velocity becomes 2.4.
            pos.y -=  _velocity* Time.deltaTime + _acceleration * Mathf.Pow(Time.deltaTime, 2) / 2;

           _velocity += _acceleration * Time.deltaTime;

            transform.position = pos;
        }

        void Awake()
        {
            foreach (Transform child in transform)
            {
                _stagesObjects.Add(child.gameObject);
            }
        }

        internal void SetSprite(Sprite sprite)
        { 
            for (int i = 0; i < transform.childCount; i++)
            {
                // Children without a "nut" child are skipped, so only stage objects that have that
                // image change sprite.
                var nutImage = transform.GetChild(i).Find("nut")?.GetComponent<SpriteRenderer>();

                if (nutImage)
                {
                    nutImage.sprite = sprite;
                }
            }
        }
    }
}
