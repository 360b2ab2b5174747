/*
 * Moves an enemy around a loop of road points, one per listed interactable plus its own place
 * last, advancing one point after each won fight and falling back one point when a timer runs out
 * while nobody works on it. Start builds the road and puts the enemy on its own place with index
 * -1; progress events from the owner drive the fight start and end. While any listed interactable
 * is unfinished the forward step wraps from the last point to the first; once all are finished it
 * reaches its own place, and ending a fight there defeats it. Each step copies the road index into
 * the owner's state index, and particles mark the previous point red and the next one green.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using game;

namespace Interactable {
    public class RavenEnemyRetreat : MonoBehaviour, IObjectComponent {
        [SerializeField] private Vector2 StartDirection = Vector2.down;
        [SerializeField] private State endState;
        [SerializeField] private List<InteractableObject> interactables = new List<InteractableObject>();
        [SerializeField] private ParticleSystem ParticlePrefab;
        [SerializeField] private float ReturnTime;
        [SerializeField] private InteractableObject startPoint;

        protected InteractableObject Self;
        protected Animator StateMashine;

        protected static int trigerStop = Animator.StringToHash("Stop");
        protected static int trigerGo = Animator.StringToHash("Move");
        protected static int trigerFight = Animator.StringToHash("Attack");
        protected static int trigerDead = Animator.StringToHash("LosingFight");
        public static readonly int AttackAction = Animator.StringToHash("attack");
        private CTimeBar Timebar;
        private List<ParticleSystem> RoadParticles = new List<ParticleSystem>();
        private Collider _threatZone;
        private Moover Moover;

        protected Moover Rotator;
        protected List<Point> RoadPoints = new List<Point>();
        /// <summary>
        /// -1 at the start; otherwise an index into RoadPoints, where interactables.Count is the
        /// enemy's own place.
        /// </summary>
        protected int curentIndex;
        /// <summary>
        /// Number of listed interactables whose states are not yet complete, lowered by each
        /// completion event.
        /// </summary>
        private int counter;

        public virtual void OnStartObject(){
            Self = GetComponent<InteractableObject>();
            Self.OnStateProgress.AddListener(OnStateProgress);
            StateMashine = Self.mainImage.GetComponentInChildren<Animator>();
            _threatZone = transform.Find("radar_zone")?.GetComponent<Collider>();
            Timebar = transform.Find("timebar").GetComponent<CTimeBar>();
            Moover = GetComponent<Moover>();
            Rotator = Self.mainImage.GetComponentInChildren<Moover>();
            Rotator.transform.rotation *= CommonIncludes.DirectionByVector2(StartDirection);
            counter = interactables.Count;
        }

        private void Start(){
            int count = interactables.Count;
            for (int i = 0; i < count; i++){
                // Each road point is the first neighbour of that interactable's place, so
                // RoadPoints[i] matches interactables[i].
                RoadPoints.Add(interactables[i].workerController.PlacePos.neighbours[0]);
                interactables[i].OnObjectStatesComplete.AddListener(_ => counter--);
                if (ParticlePrefab != null)
                    RoadParticles.Add(Instantiate(ParticlePrefab, RoadPoints[i].position,
                        ParticlePrefab.transform.rotation, transform.parent));
            }

            // The own place is appended last at index interactables.Count; with a prefab set,
            // RoadParticles likewise has one more entry than interactables.
            RoadPoints.Add(Self.workerController.PlacePos);
            if (ParticlePrefab != null)
                RoadParticles.Add(Instantiate(ParticlePrefab, transform.position, ParticlePrefab.transform.rotation,
                    transform.parent));
            Self.PlacePos = RoadPoints[RoadPoints.Count - 1];
            transform.position = new Vector3(RoadPoints[RoadPoints.Count - 1].position.x,
                RoadPoints[RoadPoints.Count - 1].position.y, transform.position.z);
            curentIndex = -1;
            // With index -1 only the green marker shows, on point 0, since GetNext(-1) is 0.
            SetRoadParticle(curentIndex);
        }
        private void OnStateProgress(EventInfo info)
        {
            Debug.Log("OnStateProgress " + info.f);
            // Progress 0 means a fight started and 1 that it ended; values in between are ignored.
            if (info.f == 0)
            {
                OnStartFight();
            }
            else if (info.f == 1)
            {
                OnEndFight();
            }
        }

        private void OnStartFight()
        {
            // Stops any countdown or flight before turning to face the worker.
            StopAllCoroutines();
            Timebar.gameObject.SetActive(false);
            StateMashine.SetTrigger(trigerFight);
            // The opponent is the first required worker of the current state.
            FightWith(Self.CurrentState.RequiredWorkers[0].Worker);
        }
        public void FightWith(IUniversalWorker hero){
            StartCoroutine(Rotator.rotationTo(hero.Position));
            StateMashine.Play(AttackAction);
        }

        protected virtual void OnEndFight()
        {
            // interactables.Count is the index of the enemy's own place, so ending a fight there
            // is the defeat; anywhere else it moves forward.
            if(interactables.Count == curentIndex){
                Defeat();
                return;
            }
            Fly(1);
        }

        protected virtual void Fly(int direction){
            StartCoroutine(FlyTo(direction));
        }

        private IEnumerator FlyTo(int direction){
            if (_threatZone != null) _threatZone.enabled = false;
            GetComponent<Collider2D>().enabled = false;
            // Index -1 has no road point to leave.
            if (curentIndex >= 0) RoadPoints[curentIndex].RemoveObject(Self);
            
            Self.DangerWeight = Self.DangerWeight;
            // Step in this class always returns true, so the flight always follows.
            if (!Step(direction))
                yield break;

            StateMashine.SetTrigger(trigerGo);
            yield return Rotator.rotationTo(RoadPoints[curentIndex].position);
            yield return Moover.flyTo(RoadPoints[curentIndex].position);
            OnEndFly();
        }
        
        private IEnumerator Countdown(){
            if (ReturnTime <= 0) yield break;
            float time = 0;
            // Time accrues only on frames where no worker targets or works on the enemy. Example:
            // ReturnTime 5 needs five seconds of such frames, then the enemy falls back one point.
            while (time < ReturnTime){
                Timebar.SetFilling(time / ReturnTime);
                yield return null;
                if (!Self.workerController.IsWorkTarget && !Self.workerController.IsWorkInProgress)
                    time += Time.deltaTime;
            }

            Timebar.SetFilling(1);
            Fly(-1);
        }

        protected virtual void OnEndFly(){
            Self.PlacePos = RoadPoints[curentIndex];
            RoadPoints[curentIndex].AddObject(Self);
            // With no danger weight left it stays registered at the point but does not stop, rearm
            // its colliders or start a countdown.
            if (Self.DangerWeight <= 0) return;
            Self.DangerWeight = Self.DangerWeight;
            StateMashine.SetTrigger(trigerStop);
            // The countdown runs only at interactable points, never at the enemy's own place.
            if(curentIndex >= 0 && curentIndex < interactables.Count)
                StartCoroutine(Countdown());

            if (_threatZone != null) _threatZone.enabled = true;
            GetComponent<Collider2D>().enabled = true;
            StartCoroutine(Rotator.rotationTo(transform.position + Vector3.down));
        }

        private bool Step(int direction){
            // Forward uses GetNext, which may wrap; backward just steps down, and -1 wraps to the
            // last interactable. Example with 3 interactables and counter above 0: 2 goes to 0
            // forward, and 0 goes to 2 backward.
            curentIndex = direction > 0 ? GetNext(curentIndex) : curentIndex - 1;
            Debug.Log($"curentIndex {curentIndex}");
            if (curentIndex < 0)
                curentIndex = interactables.Count - 1;
            
            // When the first four interactables (all of them, if fewer) have no current state, the
            // enemy goes to its own place.
            if (CheckMirror()){
                curentIndex = RoadPoints.Count - 1;
            }

            // The owner's state index follows the road index, and its progress is reset so that
            // state starts again from zero.
            Self.stateController.currentStateIndex = curentIndex;
            Self.stateController.CurrentState.Progres = 0;
            SetRoadParticle(curentIndex);
            return true;
        }

        private void SetRoadParticle(int index){
            HideAllParticles();
            // Red marks the point behind and green the next one; SetParticleColor drops or remaps
            // indices outside the interactables.
            SetParticleColor(index - 1, Color.red);
            SetParticleColor(GetNext(index), Color.green);
        }

        private int GetNext(int index){
            // While any interactable is unfinished the last one loops to 0; once counter is 0 it
            // returns interactables.Count, the enemy's own place.
            if (counter > 0 && index == (interactables.Count - 1))
                return 0;
            return index + 1;
        }

        private bool CheckMirror(){
            for (int i = 0; i < 4 && i < interactables.Count; i++){
                if (interactables[i].stateController.currentStateIndex != -1)
                    return false;
            }

            return true;
        }

        private void SetParticleColor(int index, Color color){
            if (index < 0 || RoadParticles.Count == 0)
                return;

            // The own place's index is redirected to particle 0, so with all interactables
            // finished and the enemy on the last one, the green marker lands on point 0.
            if (index >= interactables.Count)
                index = 0;
            
            RoadParticles[index].Play();
            ParticleSystem.MainModule main = RoadParticles[index].main;
            main.startColor = color;
        }


        public virtual void Defeat()
        {
            var enemy = Instantiate(CLevelController.Instance.DeathEnemyAnimationPrefab);
            // Raises the owner's completion event with null info before the death sequence starts.
            Self.OnObjectStatesComplete.Invoke(null);
            enemy.transform.position = transform.position;
            StartCoroutine(DestroyEnemy());
        }

        private void HideAllParticles()
        {
            RoadParticles.ForEach(p => p.Stop());
        }

        protected IEnumerator DestroyEnemy()
        {
            StateMashine.SetTrigger(trigerDead);
            StateMashine.SetTrigger(trigerStop);
            Self.mainImage.gameObject.SetActive(false);
            yield return null;
        }

        protected void Update()
        {
            // The zone is disabled for each flight and re-enabled on arrival while danger weight
            // remains, so workers are scared only while the enemy stands at a point.
            if (_threatZone != null && _threatZone.enabled)
                CUnitController.GetWorkersInZone(_threatZone.bounds, false).ForEach(worker =>
                    worker.TryScareMe());
        }
    }
}
