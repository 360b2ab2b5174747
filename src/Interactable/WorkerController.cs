/*
 * Runs the work cycle of an interactable object that needs workers. OnStartObject must run first:
 * it caches the object, subscribes to cancel and bubble events, and creates a hidden check marker
 * whose active state serves as the "work target" flag. A click passes CheckWorkerInteraction, then
 * AddWorkerTarget marks the object and requests workers. Each arrival fills a slot through
 * StartWorking, and a full set starts WorkInProgress, which reports progress up to 1 over WorkTime
 * seconds. Finishing, stopping or cancelling frees the slots and resets the counters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using game;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Interactable
{

    public class WorkerController : MonoBehaviour
    {
        protected InteractableObject self;
        /// <summary>
        /// Holds the running work coroutine; null means no work is in progress.
        /// </summary>
        protected Coroutine Work;

        protected GameObject CheckMarker;

        protected int ArrivedWorkersCount = 0;

        protected int workersOffsetIndex = 0;

        public Point PlacePos => self.PlacePos;

        public bool IsWorkInProgress => Work != null;

        /// <summary>
        /// The flag lives in the marker's active state, so the marker is on screen exactly while
        /// the object is a work target.
        /// </summary>
        public bool IsWorkTarget
        {
            get => CheckMarker.activeSelf;
            private set => CheckMarker.SetActive(value);
        }

        internal virtual void OnStartObject()
        {
            self = GetComponent<InteractableObject>();

            self.OnCancelInteraction.AddListener(ResetArrivedWorkers);
            self.OnBubbleInfoUpdate.AddListener(AddBubbleInfo);

            CheckMarker = Instantiate(CLevelController.Instance.defaultCheckMark, self.transform);

            CheckMarker.transform.position = self.mainImage.transform.position + Vector3.back * 5f;
            // Local scale becomes the inverse of the marker's world scale; with a prefab scale of
            // 1 under a parent of scale 2, the local scale is 0.5 and the world scale is 1.
            CheckMarker.transform.localScale = new Vector3(1f / CheckMarker.transform.lossyScale.x, 1f / CheckMarker.transform.lossyScale.y, 1f / CheckMarker.transform.lossyScale.z);
            CheckMarker.transform.rotation = Quaternion.identity;

            CheckMarker.SetActive(false);
        }

        internal virtual void AddBubbleInfo(BubbleInfo info)
        {
            if (self.CurrentState == null) return;

            ResourceList need = new ResourceList();
            ResourceList needDeficit = new ResourceList();

            // Groups the required slots by worker type, with a slot count for each type.
            foreach (var typeIDS in from w in self.CurrentState.RequiredWorkers 
                    group w by (int)w.workerType into w_s select new { type = w_s.Key, count = w_s.Count() }
            )
            {
                int hasHero = CUnitController.GetHero((E_PEOPLE_TYPE) typeIDS.type) ? 1 : 0;
                // hasHero is 1 when a hero of the type exists. One slot with a hero gives +1. Two
                // slots with one hero give -2, and the deficit list gets 1.
                int diff = typeIDS.count * (typeIDS.count <= hasHero ? 1 : -1);


                if (typeIDS.count > hasHero)
                {                        
                    needDeficit.Add( CLevelController.Instance.Bubble.PeopleTypeToSprite[typeIDS.type], typeIDS.count - hasHero );
                }

                need.Add(CLevelController.Instance.Bubble.PeopleTypeToSprite[typeIDS.type], diff);
                
            }
            
            info.needWorkers = need;
            info.needWorkersDeficit = needDeficit;
        }

        internal int arrivedWorkersCount => ArrivedWorkersCount;

        internal virtual void CheckWorkerInteraction(EventInfo info)
        {
            // Skips when an earlier check has already failed; otherwise it ANDs in its own result.
            if (!info.isAllTrue) return;
            var condition = !IsWorkTarget && !IsWorkInProgress;
            // Reachability is tested only for the first required worker's type.
            condition &= IsAllWorkerCanCame();
            info.isAllTrue &= condition;

            if (!condition)
            {
                OnObjectUnreachable();
            }
        }

        internal virtual void AddWorkerTarget(EventInfo info)
        {
            if (!info.isAllTrue) return;
            CLevelController.Instance.Bubble.ClickSound();
            IsWorkTarget = true;

            // With no required workers the work starts at once; otherwise it starts from
            // StartWorking after the last worker arrives.
            // Time slots need no walking worker: the time worker takes them at once.
            if (self.CurrentState.RequiredWorkers.Count <= 0) Work = StartCoroutine(WorkInProgress());
            else foreach (var worker in self.CurrentState.RequiredWorkers.ToArray())
            {
                if (worker.workerType == E_PEOPLE_TYPE.E_TIME) StartWorking(UniversalWorkerTime.instance);
                else CUnitController.AddWorkerTarget(this, worker.workerType);
            }
        }

        internal bool IsAllWorkerCanCame(bool isAlarm = true)
        {
            if (self.CurrentState.RequiredWorkers.Count <= 0) return true;
            var can = CUnitController.HeroCanCame(self.CurrentState.RequiredWorkers[0].workerType, self.PlacePos, isAlarm);

            if (!can) CLevelController.Instance.Bubble.BadClickSound();

            return can;
        }

        protected void OnObjectUnreachable()
        {
            CLevelController.Instance.Bubble.BadClickSound();
            CLevelController.Instance.Bubble.ShowDeficit();
        }

        public void StartWork()
        {
            Work = StartCoroutine(WorkInProgress());
        }

        public virtual void StartWorking(IUniversalWorker worker)
        {
            var works = self.CurrentState.RequiredWorkers;
            int index = works.FindIndex(w =>
                w.Worker == null && CommonIncludes.IsPeopleTypesEqual(w.workerType, worker.worker_type));

            // An arrival with no free slot of its type is ignored and does not change the count.
            if (index < 0) return;

            var workOfTheWorker = works[index];
            workOfTheWorker.Worker = worker;
            works[index] = workOfTheWorker;

            ArrivedWorkersCount++;

            // With 2 slots, the second arrival gives every slot's worker its work animation for
            // the state's WorkTime and starts the work.
            if (ArrivedWorkersCount >= works.Count)
            {
                works.ForEach(w=>w.Worker.SetWorkAnimation(w.Animation, self.CurrentState.WorkTime));

                Work = StartCoroutine(WorkInProgress());
            }
                
        }

        /// <summary>
        /// The cancel event runs ResetArrivedWorkers through the listener added at start, and then
        /// StopWork clears the target and the coroutine.
        /// </summary>
        public virtual void CancelInteraction()
        {
            if (!IsWorkTarget)
                return;
            self.OnCancelInteraction.Invoke(new EventInfo());
            StopWork();
        }

        public void StopWork()
        {
            IsWorkTarget = false;
                
            if (Work != null)
                StopCoroutine(Work);
            Work = null;

            CUnitController.RemoveWorkerTarget(this);

            ResetArrivedWorkers(new EventInfo());
        }

        public void StopScareWork()
        {
            IsWorkTarget = false;   
                
            if (Work != null)
                StopCoroutine(Work);
            Work = null;

            CUnitController.RemoveWorkerTarget(this);

            ResetArrivedWorkers(new EventInfo());
        }

        protected virtual IEnumerator WorkInProgress()
        {
            float workTime = self.CurrentState.WorkTime;
            

            // The target flag is cleared as work begins, so a running job is no longer counted as
            // a pending target.
            IsWorkTarget = false;

            // Work resumes from the state's saved progress; a value already at 1 or more skips the
            // loop.
            float t = self.CurrentState.Progres;
            
            while (t < 1)
            {
                
                self.OnStateProgress.Invoke(new EventInfo
                {
                    f = t
                });

                yield return null;
                
                // With WorkTime 4 at 60 frames per second, each step is about 0.0042, so the loop
                // takes about 240 frames. With WorkTime 0 the step is infinite and the loop ends
                // after one frame.
                t += Time.deltaTime / workTime;
            }

            // Slots are freed before the final progress of 1 is reported, so handlers of that
            // event see no workers attached.
            ResetArrivedWorkers(EventInfo.Empty);
            Work = null;             
            self.OnStateProgress.Invoke(new EventInfo
            {
                f = 1
            });
            
            // A state whose first slot is a time worker restarts its work without waiting for any
            // arrival.
            TryStartTimeWork();
        }

        protected void TryStartTimeWork()
        {
            if (self.CurrentState != null && self.CurrentState.RequiredWorkers.Count > 0 &&
                self.CurrentState.RequiredWorkers[0].workerType == E_PEOPLE_TYPE.E_TIME)
            {
                Work = StartCoroutine(WorkInProgress());
            }
        }
        
        private void ResetArrivedWorkers(EventInfo info)
        {
            IsWorkTarget = false;
            
            var works = self.CurrentState.RequiredWorkers;
            // Every filled slot is freed (arrivals fill the first free slot of their type, so not
            // always from the front); the worker of slot 0 is told it is the first to stop.
            for (int i = 0; i < works.Count; i++)
            {
                var worker = works[i];
                if (worker.Worker == null) continue;
                worker.Worker.StopWorking(this, i == 0);
                worker.Worker = null;
                works[i] = worker;
            }
            ArrivedWorkersCount = 0;
            workersOffsetIndex = 0;
        }

        public virtual Vector3 GetWorkersOffset()
        {
            workersOffsetIndex++;
            
            // Integer division pairs the indexes. Index 1 gives 0, 2 gives -0.5 (0.5 to the
            // right), 3 gives 0.5 to the left, 4 gives 1 to the right and 5 gives 1 to the left.
            // ResetArrivedWorkers sets the index back to 0.
            float factor = (workersOffsetIndex/2) * 1f * ((workersOffsetIndex % 2) - 0.5f);
            return Vector3.left * factor;
        }

        public UnityAction GetHitEvent()
        {
            // Only the first Animator under the main image gets the trigger; with none, a
            // do-nothing delegate is returned.
            var hits = self.mainImage.GetComponentsInChildren<Animator>();
            if (hits.Length > 0)
            {
                var animator = hits[0];
                return delegate
                {
                    animator.SetTrigger("HitEvent");
                };
            }
            return delegate { };
        }
    }
}
