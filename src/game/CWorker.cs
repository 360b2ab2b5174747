/*
 * Drives a worker's animator and movement through a work cycle. AddTarget sends it running to a
 * WorkerController, and Arrived starts the work there. StopWorking then either loads the target's
 * income into the bag and runs to the nearest base, or waits and walks home; Arrived without a
 * target empties the bag. Enemies call TryScareMe or ScareMe, which drop the target and send a
 * non-hero home in panic until layer 0 reaches InHome. A speed of 0.0000001f marks standing still,
 * and most methods need the Animator and ToolsActivator that Start fetches.
 */
using Spine;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CWorker : People, IUniversalWorker
    {
        /// <summary>
        /// Animator parameters are hashed once here, so each Set or Get call below skips string
        /// hashing.
        /// </summary>
        public static readonly int trigerGoToWork = Animator.StringToHash("GoToWork");
        public static readonly int trigerResetTask = Animator.StringToHash("ResetTask");
        public static readonly int trigerFinishWork = Animator.StringToHash("FinishWork");
        public static readonly int trigerEnemyHit = Animator.StringToHash("EnemyHit");
        public static readonly int trigerEnemyMagick = Animator.StringToHash("EnemyMagick");
        public static readonly int trigerArived = Animator.StringToHash("Arived");
        public static readonly int trigerArivedHome = Animator.StringToHash("ArivedHome");
        public static readonly int trigerKill = Animator.StringToHash("Kill");
        public static readonly int trigerEnemyFree = Animator.StringToHash("EnemyFree");
        public static readonly int trigerWin = Animator.StringToHash("Win");
        public static readonly int trigerSadWin = Animator.StringToHash("SadWin");
        public static readonly int trigerFight = Animator.StringToHash("Fight");
        public static readonly int boolLadderUp = Animator.StringToHash("isLadderUp");
        public static readonly int boolLadderDown = Animator.StringToHash("isLadderDown");
        public static readonly int floatSpeed = Animator.StringToHash("Speed");
        public static readonly int floatBag = Animator.StringToHash("isBag");
        public static readonly int floatDirection = Animator.StringToHash("Direction");
        public static readonly int boolPortal = Animator.StringToHash("isPortal");
        /// <summary>
        /// Compared against shortNameHash below, so the home states must keep these exact names.
        /// </summary>
        public static readonly int stateGoBack = Animator.StringToHash("GoBack");
        public static readonly int stateInHome = Animator.StringToHash("InHome");

        /// <summary>
        /// When true, a waiting worker walks to random free waypoints instead of standing, both at
        /// Start and after Arrived.
        /// </summary>
        public bool walking_wait_state;
        /// <summary>
        /// Speed used for jobs, fleeing and carrying loads. Start copies the inspector speed into
        /// it, and SetRunSpeed changes it later.
        /// </summary>
        float run_speed;
        [SerializeField] float walk_speed;
        public float idle_after_work_time;
        public E_PEOPLE_TYPE hero_type;
        /// <summary>
        /// Arrived sets visibility to the inverse of this on reaching home, so true keeps waiting
        /// workers hidden.
        /// </summary>
        public bool invisible_wait_state = true;
        /// <summary>
        /// True keeps gathered resources in bag for delivery to a base; false credits them where
        /// the work ended.
        /// </summary>
        public bool Is_bag { get; protected set; } = true;
        /// <summary>
        /// While this is true, IsFreeState reports the worker as busy.
        /// </summary>
        public bool isInactive = true;

        Coroutine IdleCoroutine;
        Interactable.WorkerController target;
        /// <summary>
        /// Resources carried from the last job; a non-null bag stops AddTarget from firing
        /// GoToWork.
        /// </summary>
        ResourceList bag;
        Slider timing_slider;
        /// <summary>
        /// workTime and startWorkTime come from SetWorkAnimation and drive the timing slider.
        /// </summary>
        float workTime;
        float startWorkTime;
        GameObject starRenderer;
        Animator StateMachine;
        protected ToolsActivator toolsActivator;
        protected bool isScary;
        private int lastPropertyHash = int.MinValue;

        bool isDance;
        AudioSource audioSorce;

        public Vector3 Position { get { return transform.position; } }

        /// <summary>
        /// Flips the named animator bool, so two calls with the same name restore its earlier
        /// value; the tools get the value after the flip.
        /// </summary>
        protected override void SetRoadProperty(string property)
        {
            lastPropertyHash = Animator.StringToHash(property);
            toolsActivator.SetReady();
            InvertStateMashineBool(lastPropertyHash);
            toolsActivator.SetRoadProperty(property, StateMachine.GetBool(lastPropertyHash));
        }
        protected void InvertStateMashineBool(int id)
        {
            StateMachine.SetBool(id, !StateMachine.GetBool(id));
        }

        /// <summary>
        /// A worker is free only when it has an animator, is active, is not panicking and has no
        /// target, layer 1 is in GoBack or InHome, and the isBag float is below 1. A worker walking
        /// home with isBag at 1 is still busy.
        /// </summary>
        public bool IsFreeState()
        {
            if (!StateMachine)
                return false;
            var st = StateMachine.GetCurrentAnimatorStateInfo(1);
            if (!isInactive && !IsWorkerInPanic() && target == null)
                if (st.shortNameHash == stateGoBack || st.shortNameHash == stateInHome)
                    return StateMachine.GetFloat(floatBag) < 1;
            return false;
        }

        /// <summary>
        /// Panic ends once layer 0 reaches InHome, even before Arrived clears isScary.
        /// </summary>
        public bool IsWorkerInPanic()
        {
            isScary = isScary && !IsWorkerInSave();
            return isScary;
        }
        public bool IsWorkerInSave()
        {
            // Reads layer 0, while IsFreeState reads layer 1.
            return StateMachine.GetCurrentAnimatorStateInfo(0).shortNameHash == stateInHome;
        }
        public AnimatorStateInfo GetCurrentStateInfo()
        {
            return StateMachine.GetCurrentAnimatorStateInfo(0);
        }
        public void SetStateTrigger(int t)
        {
            // The tools are readied before every trigger sent through this method.
            toolsActivator.SetReady();
            StateMachine.SetTrigger(t);
        }

        public bool StarActive
        {
            // Reads false when there is no "star" child.
            get { return (starRenderer && starRenderer.activeSelf); }
            set { if (starRenderer) starRenderer.SetActive(value); }
        }

        E_PEOPLE_TYPE IUniversalWorker.worker_type { get { return hero_type; } }

        /// <summary>
        /// The new speed takes effect at once only while the worker is running, that is, while
        /// speed equals the old run speed. Example: run speed 3 while walking at 1, then
        /// SetRunSpeed(5): speed stays 1, and the next AddTarget runs at 5. The fast_particle
        /// effect is toggled either way.
        /// </summary>
        public void SetRunSpeed(float newSpeed, bool effectEnable)
        {
            if (speed == run_speed)
            {
                StateMachine.SetFloat(floatSpeed, newSpeed);
                speed = newSpeed;
            }
            run_speed = newSpeed;

            SetEffectByName("fast_particle", effectEnable);
        }

        private void Awake()
        {
            var label = transform.Find("star");
            if (label != null) starRenderer = label.gameObject;

            base.Awake();
        }

        protected void Start()
        {
            StateMachine = GetComponentInChildren<Animator>();

            // Each worker gets its own AudioSource added at runtime.
            audioSorce = gameObject.AddComponent<AudioSource>();

            base.Start();
            // The timing slider is optional and stays hidden until work sets it up.
            if (transform.Find("timing"))
            {
                timing_slider = transform.Find("timing").GetComponent<Slider>();
                timing_slider.gameObject.SetActive(false);
            }
            if (invisible_wait_state)
                 SetVisible(false);

            NextDirection(transform.position - new Vector3(0, 1f), true);
            // The inspector speed becomes the run speed. The worker then starts at the tiny
            // standing speed that TryScareMe and Arrived compare against.
            run_speed = speed;
            speed = 0.0000001f;
            Debug.Log(transform.name + " " + StateMachine.GetFloat(floatSpeed));
            if (walking_wait_state)
            {
                speed = walk_speed;
                MoveTo(CWaypoints.Instance.GetRandomFreePoint());
            }
            StateMachine.SetFloat(floatSpeed, speed);
            // Fetched last; SetRoadProperty, SetStateTrigger and Arrived use it.
            toolsActivator = gameObject.GetComponentInChildren<ToolsActivator>();
        }

        void Update()
        {
            if (timing_slider && timing_slider.IsActive())
                timing_slider.value = (Time.time - startWorkTime) / workTime;

            base.Update();
        }

        /// <summary>
        /// Once isDance is set, GoHome does nothing. ResetTask fires before Win or SadWin, so the
        /// win trigger starts from a cleared task.
        /// </summary>
        public void SetDanceState(bool isHappy)
        {
            ForceStop();
            isDance = true;
            PauseMove(true);
            NextDirection(transform.position - Vector3.up, false);
            SetStateTrigger(trigerResetTask);
            if (isHappy)
                SetStateTrigger(trigerWin);
            else
                SetStateTrigger(trigerSadWin);
        }

      public void AddTarget(Interactable.WorkerController _target, bool isOffset = false)
        {
            // A worker already carrying a bag is retargeted without the GoToWork trigger.
            if (bag == null)
            SetStateTrigger(trigerGoToWork);

            // Cancels a pending IdleWate, so the worker does not turn home in the middle of the
            // new job.
            if (IdleCoroutine != null)
                StopCoroutine(IdleCoroutine);

            var st = StateMachine.GetCurrentAnimatorStateInfo(1);

            target = _target;
            speed = run_speed;
            StateMachine.SetFloat(floatSpeed, speed);


            // With an offset, the worker stands at the controller's worker offset and faces the
            // controller.
            if (isOffset)
                MoveTo(target.PlacePos, target.GetWorkersOffset(), target.transform.position);
            else
                MoveTo(target.PlacePos);

            var helper = StateMachine.GetComponent<AnimationHelper>();
            if (helper)
            {
                // Earlier listeners are cleared, so hit events from the animation reach only the
                // current target.
                helper.HitEvent.RemoveAllListeners();
                helper.HitEvent.AddListener(target.GetHitEvent());
            }
                
            SetVisible(true);
        }
        public Interactable.WorkerController GetTarget()
        {
            return target;
        }
        public void RemoveTarget(Interactable.WorkerController _target)
        {
            // Calls for any target other than the current one are ignored.
            if (target != _target)
                return;
            if (timing_slider)
                timing_slider.gameObject.SetActive(false);
            SetStateTrigger(trigerResetTask);
            target = null;
            GoHome();
        }
        public void StopWorking(Interactable.WorkerController obj, bool isFirst = true)
        {
            // An inactive worker, or one bound to another target, ignores a stop from a controller
            // that is not its target.
            if ((!gameObject.activeSelf || target != null) && obj != target)
                return;
            if (timing_slider != null)
                timing_slider.gameObject.SetActive(false);
            // If this is the first stop and resources went into the bag, the worker runs to the
            // nearest base, and Arrived delivers the load. Otherwise it waits idle_after_work_time
            // and then walks home.
            if (isFirst && GetResoursesFromTarget())
            {
                StateMachine.SetFloat(floatBag, 1);
                speed = run_speed;
                StateMachine.SetFloat(floatSpeed, speed);
                MoveTo(CUnitController.GetNearestBase(this));
                target = null;
            }
            else
            {
                // Stored so that AddTarget can cancel the wait.
                IdleCoroutine = StartCoroutine(IdleWate(idle_after_work_time));
                target = null;
            }
            SetStateTrigger(trigerFinishWork);
            SetVisible(true);
        }

        /// <summary>
        /// After the wait the worker slows to walking speed and heads home.
        /// </summary>
        IEnumerator IdleWate(float second)
        {
            yield return new WaitForSeconds(second);
            speed = walk_speed;
            StateMachine.SetFloat(floatSpeed, speed);
            GoHome();
        }

        /// <summary>
        /// Returns true only when a non-hero is newly scared. A hero is never scared, but if the
        /// enemy is its own target and it is still moving, it stops and arrives at once, which
        /// starts work on that enemy.
        /// </summary>
        public virtual bool TryScareMe(Interactable.WorkerController _enemy = null)
        {
            if (isScary || IsInHome())
                return false;
            if (IsHero(hero_type))
            {
                if (_enemy != null)
                {
                    if (_enemy == target)
                        if (speed > 0.0000001f)
                        {
                            StopCoroutineMove();
                            Arrived();
                        }
                }
                return false;
            }
            else ScareMe();
            return true;
        }

        public bool ScareMe()
        {
            if (isScary)
                return false;
            speed = run_speed;
            StateMachine.SetFloat(floatSpeed, speed);
            isScary = true;
            // Clears any leftover EnemyFree trigger before MoveBackPanic sets it again.
            StateMachine.ResetTrigger(trigerEnemyFree);
            // The target is detached from the worker first, then removed from the unit controller
            // and told to stop its work.
            Interactable.WorkerController _target = target;
            target = null;
            CUnitController.RemoveWorkerTarget(_target);
            if (_target != null)
                _target.StopWork();
            MoveBackPanic();
            return true;
        }

        /// <summary>
        /// Four worker types count as heroes.
        /// </summary>
        private bool IsHero(E_PEOPLE_TYPE hero_type)
        {
            if (hero_type == E_PEOPLE_TYPE.E_HERO_SMALL)
                return true;
            if (hero_type == E_PEOPLE_TYPE.E_HERO_BIG)
                return true;
            if (hero_type == E_PEOPLE_TYPE.E_VALKYRIE)
                return true;
            if (hero_type == E_PEOPLE_TYPE.E_DRUID)
                return true;
            return false;
        }

        public virtual void FreeMe()
        {
            SetStateTrigger(trigerResetTask);
            GoHome();
        }
        protected void MoveBackPanic()
        {
            // The panic sound is skipped for the small hero and the valkyrie.
            if (hero_type != E_PEOPLE_TYPE.E_HERO_SMALL && hero_type != E_PEOPLE_TYPE.E_VALKYRIE)
                StateMachine.GetComponent<AnimationHelper>().StartSound(8);
            SetStateTrigger(trigerEnemyHit);
            SetStateTrigger(trigerEnemyFree);
            SetEffectByName("scary_particle", true);
            GoHome();
        }

        public override void SetVisible(bool b)
        {
            base.SetVisible(b);
            if (starRenderer)
                 starRenderer.GetComponent<Renderer>().enabled = b;
        }
        /// <summary>
        /// Reads the income of the target's current state and applies the income bonuses. The
        /// result goes into the bag when Is_bag is set; otherwise it is credited at the worker's
        /// position. A missing target or an empty income returns false, so StopWorking idles
        /// instead of running to base.
        /// </summary>
        private bool GetResoursesFromTarget()
        {
            if (!target)
                return false;
            var list = target.GetComponent<Interactable.StateController>().CurrentState.Incom.Resources;
            if (list == null || list.IsEmpty())
                return false;

            list = ResourseLevelManager.Instance.UseAllIncomeResourcesBonus(list);
            if (Is_bag)
                bag = list;

            else ResourseLevelManager.Instance.AddResource(list, transform.position);
            return Is_bag;
        }

        /// <summary>
        /// Plays the clip directly on animator layer 2. "hide" hides the worker for the duration,
        /// and the start time and length feed the timing slider.
        /// </summary>
        public void SetWorkAnimation(string animationName, float animationTime)
        {
            if (animationName == "hide")
                SetVisible(false);
            toolsActivator.SetReady();
            StateMachine.Play(animationName, 2);
            startWorkTime = Time.time;
            workTime = animationTime;
        }

        protected override void Arrived()
        {
            // With a target, the worker faces it, stops, and hands itself to StartWorking. The
            // speed float is written after that call.
            if (target)
            {
                SetStateTrigger(trigerArived);
                NextDirection(target.transform.position);
                speed = 0.0000001f;
                target.StartWorking(this);
                StateMachine.SetFloat(floatSpeed, speed);
            }
            else
            {
                // Without a target, any carried load is credited here and the bag float returns to
                // 0.
                if (bag != null)
                {
                    ResourseLevelManager.Instance.AddResource(bag, transform.position);
                    bag = null;
                    StateMachine.SetFloat(floatBag, 0);
                    toolsActivator.SetReady();
                    toolsActivator.ActivateTools(0);
                }
                   
                if (IsInHome())
                {
                    SetEffectByName("scary_particle", false);
                    SetVisible(!invisible_wait_state);
                    isScary = false;
                    NextDirection(transform.position - new Vector3(0, 1f));
                    // The arrival trigger fires only if layer 0 is not already in InHome.
                    if (!GetCurrentStateInfo().IsName("InHome"))
                        SetStateTrigger(trigerArivedHome);
                }
                else
                {
                    // Away from home with nothing to do, the worker resets its task and waits
                    // before walking home.
                    StateMachine.SetTrigger(trigerResetTask);
                    IdleCoroutine = StartCoroutine(IdleWate(idle_after_work_time));
                }
                if (walking_wait_state)
                {
                    speed = walk_speed;
                    MoveTo(CWaypoints.Instance.GetRandomFreePoint());
                }
                else
                {
                    speed = 0.0000001f;
                }

                StateMachine.SetFloat(floatSpeed, speed);
            }
        }

        public bool BagContainsKey(Sprite key)
        {
            return bag != null ? bag.ContainsKey(key) : false;
        }

        public void ResetBag()
        {
            bag = null;
        }

        public int GetBagProductCount(Sprite key)
        {
            var result = 0;
            // TryGetValue leaves 0 when the key is missing.
            bag.TryGetValue(key, out result);
            return result;
        }

        public void GoHome()
        {
            // Suppressed once SetDanceState has run.
            if (!isDance)
                base.GoHome();
        }
    }
}
