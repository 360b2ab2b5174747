/*
 * Moves an enemy forward one road point per won fight and back one point when its return timer
 * runs out, with road points taken from a Graph's points snapped to the nearest waypoints. There
 * is one point per owner state, plus an extra final point when IsRunAway is set, and the enemy
 * starts at index 0. Progress events drive the fight start and end. Completing all states calls
 * Defeat, which destroys the enemy or, for a runaway, only hides the road particles. Particles
 * mark the previous point red and the next green.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using game;

namespace Interactable {
    public class RetreatingEnemy : MonoBehaviour, IObjectComponent {
        [SerializeField] private Vector2 StartDirection = Vector2.down;
        [SerializeField] private ParticleSystem ParticlePrefab;
        [SerializeField] private float ReturnTime;
        [SerializeField] private bool IsRunAway;

        protected InteractableObject Self;
        protected Animator StateMashine;

        protected static int trigerStop = Animator.StringToHash("Stop");
        protected static int trigerGo = Animator.StringToHash("Move");
        protected static int trigerFight = Animator.StringToHash("Attack");
        protected static int trigerDead = Animator.StringToHash("LosingFight");
        public static readonly int AttackAction = Animator.StringToHash("attack");
        private List<ParticleSystem> RoadParticles = new List<ParticleSystem>();
        private Collider _threatZone;
        private CTimeBar Timebar;
        private Moover Moover;

        protected Moover Rotator;
        protected List<Point> RoadPoints = new List<Point>(5);
        protected int curentIndex;

        public virtual void OnStartObject(){
            Self = GetComponent<InteractableObject>();
            Graph graph = GetComponent<Graph>();
            int count = Self.stateController.States.Count;
            if (IsRunAway)
                count += 1;
            for (int i = 0; i < count; i++){
                // Needs at least count graph points; each is turned into world space and snapped
                // to the closest waypoint.
                RoadPoints.Add(CWaypoints.Instance.GetNearPoint(graph.transform.TransformPoint(graph.points[i].point)));
                if (ParticlePrefab != null)
                    RoadParticles.Add(Instantiate(ParticlePrefab, RoadPoints[i].position,
                        ParticlePrefab.transform.rotation, transform.parent));
            }

            Self.OnObjectStatesComplete.AddListener(i => Defeat());
            Self.OnStateProgress.AddListener(OnStateProgress);
            StateMashine = Self.mainImage.GetComponentInChildren<Animator>();
            _threatZone = transform.Find("radar_zone")?.GetComponent<Collider>();
            Timebar = transform.Find("timebar").GetComponent<CTimeBar>();
            Moover = GetComponent<Moover>();
            Rotator = Self.mainImage.GetComponentInChildren<Moover>();
            Rotator.transform.rotation *= CommonIncludes.DirectionByVector2(StartDirection);
            // Starts at index 0, the default, so only point 1 is marked green.
            SetRoadParticle(0);
        }

        private void OnStateProgress(EventInfo info)
        {
            Debug.Log("OnStateProgress " + info.f);
            // 0 marks the fight start and 1 its end; other progress values do nothing.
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
            // Cancels any countdown or flight before the fight begins.
            StopAllCoroutines();
            Timebar.gameObject.SetActive(false);
            StateMashine.SetTrigger(trigerFight);
            FightWith(Self.CurrentState.RequiredWorkers[0].Worker);
        }
        public void FightWith(IUniversalWorker hero){
            StartCoroutine(Rotator.rotationTo(hero.Position));
            StateMashine.Play(AttackAction);
        }

        protected virtual void OnEndFight()
        {
            Fly(1);
        }

        protected virtual void Fly(int direction){
            StartCoroutine(FlyTo(direction));
        }

        private IEnumerator FlyTo(int direction){
            if (_threatZone != null) _threatZone.enabled = false;
            GetComponent<Collider2D>().enabled = false;
            RoadPoints[curentIndex].RemoveObject(Self);
            Self.DangerWeight = Self.DangerWeight;
            if (!Step(direction))
                yield break;

            StateMashine.SetTrigger(trigerGo);
            yield return Rotator.rotationTo(RoadPoints[curentIndex].position);
            yield return Moover.flyTo(RoadPoints[curentIndex].position);
            OnEndFly();
        }

        protected virtual void OnEndFly(){
            Self.PlacePos = RoadPoints[curentIndex];
            RoadPoints[curentIndex].AddObject(Self);
            // With no danger weight left the enemy stays at the point without rearming its
            // colliders or starting a countdown.
            if (Self.DangerWeight <= 0) return;
            Self.DangerWeight = Self.DangerWeight;
            StateMashine.SetTrigger(trigerStop);
            // No countdown at index 0, since there is no earlier point to fall back to.
            if (curentIndex > 0) StartCoroutine(Countdown());
            if (_threatZone != null) _threatZone.enabled = true;
            GetComponent<Collider2D>().enabled = true;
            StartCoroutine(Rotator.rotationTo(transform.position + Vector3.down));
        }

        private bool Step(int direction){
            curentIndex += direction;
            Debug.Log($"curentIndex {curentIndex}");
            // A runaway flies to its extra last point, which ends its road, while other enemies
            // stop here without flying. Example: 3 states and no runaway give 3 points, and index
            // 3 gives 3 >= 3, returning false; with runaway there are 4 points, index 3 gives 4 >=
            // 4, and it returns true and flies to point 3.
            if (curentIndex + (IsRunAway ? 1 : 0) >= RoadPoints.Count){
                HideAllParticles();
                return IsRunAway;
            }

            // Only a retreat writes the state index, with progress reset; forward moves leave the
            // state controller as it is.
            if (direction < 0){
                Self.stateController.currentStateIndex = curentIndex;
                Self.stateController.CurrentState.Progres = 0;
            }

            SetRoadParticle(curentIndex);
            return true;
        }

        private IEnumerator Countdown(){
            if (ReturnTime <= 0) yield break;
            float time = 0;
            // Time accrues only on frames where no worker targets or works on the enemy; after
            // ReturnTime seconds of such frames the enemy falls back one point.
            while (time < ReturnTime){
                Timebar.SetFilling(time / ReturnTime);
                yield return null;
                if (!Self.workerController.IsWorkTarget && !Self.workerController.IsWorkInProgress)
                    time += Time.deltaTime;
            }

            Timebar.SetFilling(1);
            Fly(-1);
        }

        private void SetRoadParticle(int index){
            HideAllParticles();
            SetParticleColor(index - 1, Color.red);
            SetParticleColor(index + 1, Color.green);
        }

        private void SetParticleColor(int index, Color color){
            // Indices outside the particle list, including -1 and one past the last point, are
            // ignored.
            if (index < 0 || index >= RoadParticles.Count)
                return;
            RoadParticles[index].Play();
            ParticleSystem.MainModule main = RoadParticles[index].main;
            main.startColor = color;
        }


        public virtual void Defeat()
        {
            Instantiate(CLevelController.Instance.DeathEnemyAnimationPrefab).transform.position = transform.position;
            // A runaway enemy is not destroyed; only its road markers are hidden.
            if (!IsRunAway)
                StartCoroutine(DestroyEnemy());
            else
                HideAllParticles();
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
            if (_threatZone!=null && _threatZone.enabled)
                CUnitController.GetWorkersInZone(_threatZone.bounds, false).ForEach(worker =>
                    worker.TryScareMe());
        }
    }
}
