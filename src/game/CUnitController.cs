/*
 * Keeps one static pool of workers shared by every controller in the scene and hands queued work
 * targets to them. The first controller's Awake starts a dispatch coroutine. Each frame it
 * measures distances from a target's place and gives the job to the nearest free, reachable worker
 * of the requested type or its fallback type. LevelStart must run once the waypoint graph exists:
 * it resolves home and door points, then spawns the initial workers. Each count change reapplies
 * the current speed boost a frame later. Update redraws each controller's home icons from the
 * shared pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// One queued job: the target, the worker type tried first, a fallback type, and whether the
    /// worker that takes it is then marked inactive.
    /// </summary>
    struct WorkerTarget
    {
        public Interactable.WorkerController target;
        public E_PEOPLE_TYPE firstWorkerType;
        public E_PEOPLE_TYPE secondWorkerType;
        public bool isHardWork;
        public WorkerTarget(Interactable.WorkerController _t, E_PEOPLE_TYPE _w, E_PEOPLE_TYPE _sw, bool _isHardWork = false)
        {
            target = _t;
            firstWorkerType = _w;
            secondWorkerType = _sw;
            isHardWork = _isHardWork;
        }
        public void SetSecondWorkerType(E_PEOPLE_TYPE _sw)
        {
            secondWorkerType = _sw;
        }
    }

    public class CUnitController : MonoBehaviour
    {
        /// <summary>
        /// Created when TargetToWorker first runs, which StartCoroutine does at once inside the
        /// first controller's Awake, so AddWorkerTarget depends on that Awake having happened.
        /// </summary>
        static private List<WorkerTarget> workerTargets;
        /// <summary>
        /// Workers of all controllers together, including the bonus worker and any added through
        /// AddHero or WorkerStart.
        /// </summary>
        private static readonly List<CWorker> workers = new List<CWorker>(20);
        private static readonly float workersTimeSpace = 0.1f;
        public static UnityEvent OnWorkerCountChange = new UnityEvent();
        /// <summary>
        /// Written by every controller's OnLevelStart, so the last controller to run it decides the
        /// value.
        /// </summary>
        public static Vector3 DoorPosition { get; private set; }
        static private List<CUnitController> CUnitControllers = new List<CUnitController>(3);
        static private Coroutine dispatchCoroutine = null;
        public Point placePos = null;
        [SerializeField]
        bool IsMain = false;
        [SerializeField]
        private int InitialWorkersNumber = 1;
        [SerializeField]
        CWorker WorkerPrefrab;
        public static CWorker BonusWorker { get; private set; }
        Point homePoint;
        [SerializeField]
        AudioClip AddWorkerSound;
        AudioSource audio;
        List<CImageHolder> WorkerIcons = new List<CImageHolder>(5);
        /// <summary>
        /// Last percent given to SpeedUpByPercent; reapplied after each count change so workers
        /// spawned later also get it.
        /// </summary>
        private static int speedBoostPercent = 0;

        void OnEnable()
        {

        }

        public void AddRes(ResourceList res)
        {
            ResourseLevelManager.Instance.AddResource(res, transform.position, null);
        }

        void Awake()
        {
            // Only the first controller of a scene, or one finding a destroyed controller at index
            // 0, starts dispatch and clears static lists left over from before.
            if ((CUnitControllers.Count <= 0 || CUnitControllers[0] == null))
            {
                dispatchCoroutine = StartCoroutine(TargetToWorker());
                CUnitControllers.Clear();
                workers.Clear();
            }
            // The bonus worker is made here, before OnLevelStart, so it is created while this
            // controller's homePoint is still unset.
            if (IsMain)
                InstantiateBonusWorker();

            CUnitControllers.Add(this);

            audio = this.gameObject.AddComponent<AudioSource>();
            audio.loop = false;
            audio.clip = AddWorkerSound;

            // Needs a child named "workers"; its image holders are the icon slots
            // RefreshWorkerIcons fills.
            WorkerIcons.AddRange(transform.Find("workers").GetComponentsInChildren<CImageHolder>());

            // The event is static, so each controller adds its own listener; with three
            // controllers one count change starts three delayed speed updates. The field is read
            // when the event fires.
            OnWorkerCountChange.AddListener(() =>
            {
                StartCoroutine(SetSpeedUpByPercentAfterFrame(speedBoostPercent));
            });
            RefreshWorkerIcons();
            // Reset so a new scene starts without a boost.
            speedBoostPercent = 0;
        }

        void OnDestroy()
        {
            workers.Clear();
            CUnitControllers.Clear();
            workerTargets.Clear();
            BonusWorker = null;
            if (dispatchCoroutine != null)
                StopCoroutine(dispatchCoroutine);
            dispatchCoroutine = null;
            // Clears the listeners of every controller, since the event is shared.
            OnWorkerCountChange.RemoveAllListeners();
        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            RefreshWorkerIcons();
        }

        /// <summary>
        /// Call only after CWaypoints has built its points, because each controller looks up its
        /// home and door points there.
        /// </summary>
        public static void LevelStart()
        {
            CUnitControllers.ForEach((UC) => { UC.OnLevelStart(); });
        }
        private void OnLevelStart()
        {
            homePoint = CWaypoints.Instance.GetNearPoint(transform.position);
            // Falls back to the controller's own position when there is no "waypoint" child.
            Vector3 WayPosition = transform.Find("waypoint")?.position ?? transform.position;
            DoorPosition = WayPosition;
            placePos = CWaypoints.Instance.GetNearPoint(WayPosition);
            InstantiateWorkers();
        }

        void InstantiateBonusWorker()
        {
            BonusWorker = InstantiateWorker();
            // Inactive, so it is left out of the icon counts and out of HeroCanCame until
            // something activates it.
            BonusWorker.isInactive = true;
            BonusWorker.StarActive = true;
        }

        void InstantiateWorkers()
        {
            for (int i = 0; i < InitialWorkersNumber; i++)
            {
                InstantiateWorker();
            }

            OnWorkerCountChange.Invoke();
        }



        /// <summary>
        /// Checks only that some worker of each type exists, active or not; an empty list gives
        /// true.
        /// </summary>
        internal static bool HeroesExist(List<E_PEOPLE_TYPE> needWorkers)
        {
            foreach (var item in needWorkers)
            {
                if (!GetHero(item))
                    return false;
            }
            return true;
        }

        private CWorker InstantiateWorker()
        {
            // Spawns at the controller's position; homePoint is whatever this controller holds at
            // the time, which is null before OnLevelStart.
            CWorker worker = Instantiate(WorkerPrefrab, transform.position, WorkerPrefrab.transform.rotation);
            worker.StarActive = false;
            worker.isInactive = false;
            worker.speed = 4f;
            worker.homePoint = homePoint;
            workers.Add(worker);
            return worker;
        }

        public void AddWorker()
        {
            SoundManager.StartSound(this, audio, AddWorkerSound, 0);
            InstantiateWorker();
            // Also marks this controller as a base that GetNearestBase may choose.
            InitialWorkersNumber++;
            OnWorkerCountChange.Invoke();
        }

        public IList<CWorker> GetWorkers()
        {
            return workers.AsReadOnly();
        }

        public static void SpeedUpByPercent(int percent)
        {
            speedBoostPercent = percent;
            // Example: 25 percent gives 4 * 1.25 = 5; 0 percent gives the base speed 4 with the
            // boost flag false.
            float nwSpeed = 4f * ((percent + 100) / 100f);
            workers.ForEach((w) => w.SetRunSpeed(nwSpeed, percent > 0));
        }

        public IEnumerator SetSpeedUpByPercentAfterFrame(int percent)
        {
            // Waits one frame before applying the boost.
            yield return null;
            CUnitController.SpeedUpByPercent(percent);
            yield return null;
        }

        #region Workers

        public static IEnumerator TargetToWorker()
        {
            workerTargets = new List<WorkerTarget>(10);

            while (true)
            {
                yield return null;
                for (int i = 0; i < workerTargets.Count; i++)
                {
                    Point targetPoint = workerTargets[i].target.PlacePos;
                    // Sets every point's weight to its distance from the target, which GetFreeHero
                    // then reads through each worker's lastRoadPoint.
                    CWaypoints.Instance.MarkAllReachablePointFrom(targetPoint);
                    var worker = GetFreeHero(workerTargets[i].firstWorkerType, targetPoint);

                    // The fallback type defaults to E_TIME when AddWorkerTarget is not given one.
                    worker = worker ?? GetFreeHero(workerTargets[i].secondWorkerType, targetPoint);

                    if (worker == null) continue;
                    worker.AddTarget(workerTargets[i].target, true);
                    worker.isInactive = workerTargets[i].isHardWork;
                    // Step i back so the entry that slides into this slot is not skipped.
                    workerTargets.RemoveAt(i--);
                    // A hard job takes the worker out of the active counts, so listeners are told.
                    if (worker.isInactive)
                        OnWorkerCountChange.Invoke();
                }
            }
        }

        /// <summary>
        /// Reads weights from the caller's last search. Among free workers whose type matches, it
        /// keeps the one with the smallest lastRoadPoint weight; on a tie the earlier one stays.
        /// </summary>
        private static CWorker GetFreeHero(E_PEOPLE_TYPE type, Point targetPoint)
        {
            List<CWorker> findWorkers = workers.FindAll((worker) =>
            {
                return CommonIncludes.IsPeopleTypesEqual(type, worker.hero_type) && worker.IsFreeState();
            });
            if (findWorkers.Count <= 0)
            {
                return null;
            }

            var ret = findWorkers.Aggregate((curMin, x) => (curMin == null || (x.lastRoadPoint.weight) < (curMin.lastRoadPoint.weight) ? x : curMin));
            // A weight above MaxCount means the worker is beyond danger or was not reached, so
            // nobody is sent.
            if (ret.lastRoadPoint.IsUnreachable())
                return null;
            return ret;
        }

        public static void AddWorkerTarget(Interactable.WorkerController _target, E_PEOPLE_TYPE type, bool isHardWork = false, E_PEOPLE_TYPE secondType = E_PEOPLE_TYPE.E_TIME)
        {
            workerTargets.Add(new WorkerTarget(_target, type, secondType, isHardWork));
            // Award progress fires only when the queue size reaches exactly four.
            if (CInGameAwards.Instance && workerTargets.Count == 4) CInGameAwards.Instance.AddProgress("ach_wreath", 1);
        }

        /// <summary>
        /// Drops the target from the queue and from every worker, then cancels its interaction;
        /// null is ignored.
        /// </summary>
        public static void RemoveWorkerTarget(Interactable.WorkerController _target)
        {
            if (_target == null)
            {
                return;
            }
            if (CInGameAwards.Instance) CInGameAwards.Instance.AddProgress("ach_heand", 1);
            workerTargets.RemoveAll((el) => el.target == _target);
            workers.ForEach((worker) =>
            {
                worker.RemoveTarget(_target);
            });
            _target.CancelInteraction();
        }

        public void SlowUnit(People unit, bool b)
        {
            unit.speedMultyply = b ? 0.8f : 1f;
        }

        public static void OnChangeRoadDanger()
        {
            // Retries every worker object still carrying the "WorkerOnScene" tag.
            GameObject.FindGameObjectsWithTag("WorkerOnScene").Select(w => w.GetComponent<CWorker>()).ToList().ForEach(w =>
            {
                WorkerStart(w);
            });
        }

        public static void WorkerStart(CWorker w)
        {
            // Skipped while invisible or while its own home point holds a dangerous blocker.
            if (!w.IsVisible() || w.homePoint.IsDangerous) return;

            CWaypoints.Instance.MarkAllReachablePointFrom(w.homePoint);

            // Weights are measured from the worker's home, so this picks the controller home
            // closest to it along the road.
            Point nHomePoint = CUnitControllers.Aggregate((curMin, x) => (curMin == null || (x.homePoint.weight) < (curMin.homePoint.weight) ? x : curMin)).homePoint;
            if (nHomePoint.IsUnreachable()) return;

            // Removing the tag keeps later OnChangeRoadDanger calls from handling this worker
            // again.
            w.gameObject.tag = "Untagged";
            w.homePoint = nHomePoint;
            w.isInactive = false;
            // Copies the wait state from the first pooled worker, so the pool must not be empty
            // here.
            w.invisible_wait_state = workers[0].invisible_wait_state;
            w.FreeMe();
            w.SetVisible(true);
            workers.Add(w);
            OnWorkerCountChange.Invoke();
        }

        #endregion

        /// <summary>
        /// E_TIME and E_CLICK always count as able to come. Other types need an active worker of
        /// exactly that type whose last road point is reachable from "to".
        /// </summary>
        public static bool HeroCanCame(E_PEOPLE_TYPE type, Point to, bool isAlarm = false)
        {
            if (type == E_PEOPLE_TYPE.E_TIME || type == E_PEOPLE_TYPE.E_CLICK)
                return true;

            List<CWorker> currWorkers = workers.FindAll((w) =>
            w.hero_type == type && !w.isInactive);

            if (currWorkers.Count <= 0)
            {
                // No active worker of that type at all: with isAlarm the building is told the hero
                // is missing.
                if (isAlarm)
                    ObjectLevelManager.Instance.AlarmBuildingContainsHero(type);
                return false;
            }

            CWaypoints.Instance.MarkAllReachablePointFrom(to);

            CWorker nearW = currWorkers.Aggregate((curMin, x) => (curMin == null || x.lastRoadPoint.weight < curMin.lastRoadPoint.weight ? x : curMin));
            // With isAlarm, an unreachable nearest worker makes the blocker on its route show as
            // danger.
            if (isAlarm && nearW.lastRoadPoint.IsUnreachable())
            {
                Point dangerPoint = CWaypoints.Instance.GetBlockForUnreachablePoint(nearW.lastRoadPoint, isAlarm);
                CLevelController.Instance.ShowDanger(dangerPoint);
            }

            return !nearW.lastRoadPoint.IsUnreachable();
        }
        public static void AddHero(CWorker hero)
        {
            workers.Add(hero);
            OnWorkerCountChange.Invoke();
        }

        /// <summary>
        /// Returns the first worker of exactly this type, active or not, or null.
        /// </summary>
        public static CWorker GetHero(E_PEOPLE_TYPE type)
        {
            return workers.Find(worker => worker.hero_type == type);
        }

        /// <summary>
        /// Does nothing when "hero" is not in the pool.
        /// </summary>
        public static void ReplaceHero(CWorker hero, CWorker to)
        {
            int ind = workers.FindIndex((h) => hero == h);
            if (ind >= 0)
            {
                workers[ind] = to;
            }
        }

        /// <summary>
        /// Workers not of type E_CLICK always go back to their own home point. E_CLICK workers go
        /// to the nearest home, along the road, among controllers with InitialWorkersNumber above
        /// zero.
        /// </summary>
        public static Point GetNearestBase(CWorker worker)
        {
            if (worker.hero_type != E_PEOPLE_TYPE.E_CLICK)
            {
                return worker.homePoint;
            }

            CWaypoints.Instance.MarkAllReachablePointFrom(worker.lastRoadPoint);
            return (CUnitControllers.FindAll(x => x.InitialWorkersNumber > 0)
                                    .Aggregate((curMin, x) => (curMin == null
                                                            || (x.homePoint.weight) < (curMin.homePoint.weight) ? x : curMin))
            ).homePoint;
        }

        /// <summary>
        /// With onlyWorkers true only E_CLICK workers are tested. Invisible workers never count.
        /// The test uses the full 3D position against the bounds.
        /// </summary>
        public static List<CWorker> GetWorkersInZone(Bounds zone, bool onlyWorkers = true)
        {
            return workers.FindAll(worker =>
            {
                if (!onlyWorkers || worker.hero_type == E_PEOPLE_TYPE.E_CLICK)
                    return worker.IsVisible() ? IsWorkerInZone(worker, zone) : false;
                else
                    return false;
            });
        }

        private static bool IsWorkerInZone(CWorker worker, Bounds zone)
        {
            return zone.Contains(worker.transform.position);
        }

        /// <summary>
        /// Counts active workers whose home is this controller's home point. Icon i is shown when i
        /// &lt; countAll and uses sprite 1 when i &lt; countInHome. Example: 3 active with 1 at
        /// home gives icon 0 sprite 1, icons 1 and 2 sprite 0, and the rest hidden.
        /// </summary>
        void RefreshWorkerIcons()
        {
            int countInHome = 0, countAll = 0;
            for (int i = 0; i < workers.Count; i++)
            {
                if (workers[i].isInactive == false && workers[i].homePoint == homePoint)
                {
                    countAll++;
                    if (workers[i].IsInHome())
                        countInHome++;
                }
            }
            for (int i = 0; i < WorkerIcons.Count; i++)
            {
                WorkerIcons[i].SetSpriteByIndex((i < countInHome) ? 1 : 0);
                WorkerIcons[i].gameObject.SetActive((i < countAll));
            }
        }
    }
}
