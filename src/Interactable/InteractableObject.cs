/*
 * Acts as the hub component of a clickable level object. Its sibling StateController,
 * WorkerController and InteractionController, and a child HitImage, subscribe to its events and
 * raise them. Awake caches the image, state and worker controllers and wires the image's
 * reactions. OnLevelStart then starts the controllers, every IObjectComponent on this object and
 * its direct children, and the startup event. A click goes through HandleInteraction, which passes
 * one EventInfo through the worker check, price check, listeners, payment, click animation and
 * worker dispatch. Once no state is left, the object's danger weight drops to zero.
 */
using game;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Interactable
{
    [RequireComponent(typeof(WorkerController))]
    [RequireComponent(typeof(StateController))]
    [RequireComponent(typeof(InteractionController))]
    public class InteractableObject : BlockerObject
    {
        public String Name;

        [SerializeField]
        private String nameTitle;
        public String NameTitle
        {
            get => nameTitle;
            set
            {
                // Stores the text looked up by the given key, not the key itself. The
                // self-assignment in OnLevelStart therefore replaces the serialized key with its
                // text, and running it a second time would pass that text back in as a key.
                nameTitle = game.TextReplaceController.GetTextByKey(value);
            }
        }
        [SerializeField]
        internal UnityEvent StartupInteraction = new UnityEvent();
        /// <summary>
        /// Обновляет информацию для список при взаимодействии
        /// </summary>
        [HideInInspector]
        internal BubbleInfoEvent OnBubbleInfoUpdate = new BubbleInfoEvent();
        /// <summary>
        /// Listeners write into the one BubbleInfo they are given, so each subscriber adds its own
        /// fields before the bubble shows it.
        /// </summary>
        [Serializable]
        internal class BubbleInfoEvent : UnityEvent<BubbleInfo>
        {
        }

        /// <summary>
        /// происходит когда объект был нажат и не заблокирован
        /// </summary>
        [HideInInspector]
        internal InteractableObjectEvent OnHandleInteraction = new InteractableObjectEvent();

        /// <summary>
        /// Для переопределения, отменяет действия если что-то не получилось
        /// </summary>
        [HideInInspector]
        internal InteractableObjectEvent OnCancelInteraction = new InteractableObjectEvent();

        /// <summary>
        /// Оноваление прогресса текущей стадии. Принимает float от 0 до 1
        /// </summary>
        [HideInInspector]
        internal InteractableObjectEvent OnStateProgress = new InteractableObjectEvent();

        /// <summary>
        /// Оновление при переходе к следующей сватии
        /// </summary>
        [HideInInspector]
        internal InteractableObjectEvent OnStateChange = new InteractableObjectEvent();

        /// <summary>
        /// StateController.NextState raises this before the index moves, so CurrentState is still
        /// the state being left. StateController uses it to bank that state's income as hidden
        /// resources.
        /// </summary>
        [HideInInspector]
        internal InteractableObjectEvent BeforStateChange = new InteractableObjectEvent();
        /// <summary>
        /// Listeners share one EventInfo per raise, so a listener can clear isAllTrue and later
        /// steps see it.
        /// </summary>
        [Serializable]
        internal class InteractableObjectEvent : UnityEvent<EventInfo>
        {

        }

        /// <summary>
        /// Raised by StateController.NextState when the index runs past the last state, after the
        /// index has been set to CycleIndex.
        /// </summary>
        [HideInInspector]
        internal InteractableObjectEvent OnObjectStatesComplete = new InteractableObjectEvent();
        internal HitImage mainImage;
        internal StateController stateController;
        internal WorkerController workerController;

        public bool IsWorkInProgress
        {
            get
            {
                return workerController.IsWorkInProgress;
            }
        }
        /// <summary>
        /// Contributes the base weight only while a state remains; once CurrentState is null the
        /// weight is 0.
        /// </summary>
        public override int DangerWeight
        {
            get
            {
                if (CurrentState != null)
                    return base.DangerWeight;
                return 0;
            }
        }

        public void HandleInteraction()
        {
            // Clicks on an object with no state left do nothing.
            if (CurrentState == null)
                return;

            Debug.Log("!!!!HandleInteraction");
            // isAllTrue starts true and each check may clear it. PayPrice returns early when it is
            // false, so the price is checked before the listeners run and paid only after them.
            EventInfo info = new EventInfo();
            workerController.CheckWorkerInteraction(info);
            stateController.CheckPrice(info);
            OnHandleInteraction.Invoke(info);
            stateController.PayPrice(info);
            mainImage.OnClickAnimation(info);
            workerController.AddWorkerTarget(info);
        }
        /// <summary>
        /// Null when the state controller's index is negative, as after the last state with
        /// CycleIndex -1.
        /// </summary>
        internal State CurrentState
        {
            get
            {
                return stateController.CurrentState;
            }
        }
        /// <summary>
        /// StateController finishes the current state only when the value is exactly 1.
        /// </summary>
        public void StageProgress(float progress)
        {
            OnStateProgress.Invoke(new EventInfo { f = progress });
        }
        /// <summary>
        /// True when a worker has been assigned to this object or is already working on it.
        /// </summary>
        public bool IsWorkTarget
        {
            get
            {
                return workerController.IsWorkTarget || workerController.IsWorkInProgress;
            }
        }

        /// <summary>
        /// Image reactions are wired only when a HitImage exists among the children. OnStartAlarm
        /// comes from the base class.
        /// </summary>
        void Awake()
        {
            mainImage = GetComponentInChildren<HitImage>();
            if (mainImage)
            {
                this.OnStateProgress.AddListener(mainImage.StateProgress);
                this.OnStateChange.AddListener(mainImage.NextState);
                this.OnStartAlarm.AddListener(() => { this.mainImage.Highlight(Color.white); });
                this.OnStartAlarm.AddListener(this.mainImage.JumpEffect);
            }

            stateController = GetComponent<StateController>();
            workerController = GetComponent<WorkerController>();

            OnStateChange.AddListener((EventInfo i) =>
            {
                game.CLevelController.Instance.OnObjectStageChange(this);
            });
        }

        /// <summary>
        /// If the object starts inactive, activating it runs Awake first, which caches the
        /// controllers used below.
        /// </summary>
        public override void OnLevelStart()
        {
            gameObject.SetActive(true);
            base.OnLevelStart();
            NameTitle = NameTitle;
            // Registered before the controllers start, so the title and position are filled in
            // before their bubble fields.
            OnBubbleInfoUpdate.AddListener(AddBubbleInfo);

            workerController.OnStartObject();
            stateController.OnStartObject();
            GetComponent<InteractionController>().OnStartObject();
            // Only the components on this object and on its direct children are started. Deeper
            // descendants are not, nor children that these components create (they start their own).
            int childCount = transform.childCount;
            GetComponents<IObjectComponent>().ToList().ForEach(c => c.OnStartObject());
            for (int i = 0; i < childCount; i++)
            {
                transform.GetChild(i).GetComponents<IObjectComponent>().ToList().ForEach(c => c.OnStartObject());
            }

            // Raised after every component has started, so its listeners find them initialised.
            StartupInteraction.Invoke();


            OnObjectStatesComplete.AddListener(ChangeDanger);
        }

        /// <summary>
        /// Needs the child HitImage found in Awake.
        /// </summary>
        private void AddBubbleInfo(BubbleInfo info)
        {
            info.title = nameTitle;
            info.position = mainImage.transform.position;
        }

        private void ChangeDanger(EventInfo info)
        {
            // Notifies the level only once the states are exhausted and only for an object whose
            // base weight counted.
            if (CurrentState == null && base.DangerWeight != 0)
            {
                game.CLevelController.Instance.ChangeDanger();
            }
        }
    }
}
