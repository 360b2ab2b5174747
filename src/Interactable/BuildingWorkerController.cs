/*
 * Runs a building job that takes up to MaxWorkerCount workers, shown as a row of icons. Each
 * request calls one more worker of the type listed in RequiredWorkers at the call index. Arriving
 * workers fill matching empty entries, and the work timer advances only while at least one has
 * arrived. Clicking the icon row either sends the last arrived worker away or asks for another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class BuildingWorkerController : WorkerController
    {
        /// <summary>
        /// Workers called so far; also the RequiredWorkers index used for the next call.
        /// </summary>
        private int CallWorkerCount = 0;
        [SerializeField] private int MaxWorkerCount = 1;
        [SerializeField] private UnityEngine.Events.UnityEvent OnWorkEnd = new UnityEngine.Events.UnityEvent();

        private List<SpriteRenderer> WorkersIcons = new List<SpriteRenderer>();

        private Collider2D Collider2D;
        internal override void OnStartObject()
        {
            base.OnStartObject();

            WorkersIcons.Add(self.mainImage.transform.Find("WorkerIcon").GetComponent<SpriteRenderer>());
            int targetCount = MaxWorkerCount;
            // The serialized count is rebuilt through Upgrade so that one icon is cloned per extra
            // slot; e.g. 3 leads to two Upgrade calls and three icons.
            MaxWorkerCount = 1;
            while (targetCount > MaxWorkerCount)
                Upgrade();
            // Update is also Unity's per-frame message; calling it here refreshes the icons at
            // once.
            Update();
            Collider2D = GetComponent<Collider2D>();
        }
        internal override void AddBubbleInfo(game.BubbleInfo info)
        {
            base.AddBubbleInfo(info);
            info.needWorkers[info.needWorkers.GetFirstResource()] = MaxWorkerCount;
        }
        public void Upgrade()
        {
            var newIcon = GameObject.Instantiate(WorkersIcons[0], WorkersIcons[0].transform.parent);
            float delta = WorkersIcons[0].sprite.rect.width / 100;
            // Each new icon sits one step right of the last, the step being the template sprite's
            // pixel width divided by 100.
            newIcon.transform.localPosition = WorkersIcons[WorkersIcons.Count - 1].transform.localPosition + new Vector3(delta, 0f);
            WorkersIcons.Add(newIcon);

            MaxWorkerCount += 1;
            Update();
        }

        internal override void CheckWorkerInteraction(EventInfo info)
        {
            if (!info.isAllTrue)
                return;
            
            // Only narrows a check that already passes; a full roster or an unreachable worker
            // fails it and reports the object unreachable.
            bool needRes = IsNextWorkerCanCame(true);
            info.isAllTrue &= needRes;

            if (!needRes)
                OnObjectUnreachable();
        }
        internal override void AddWorkerTarget(EventInfo info)
        {
            if (!info.isAllTrue)
                return;

            // The RequiredWorkers list therefore needs an entry for every slot that can be called.
            game.CUnitController.AddWorkerTarget(this, self.CurrentState.RequiredWorkers[CallWorkerCount].workerType, true, game.E_PEOPLE_TYPE.E_TIME);
            CallWorkerCount++;
        }

        internal bool IsNextWorkerCanCame(bool isAlarm)
        { 
            // False once every slot has been called; otherwise the unit controller decides whether
            // a worker of the next required type can reach PlacePos, with a bad-click sound on
            // failure.
            if (MaxWorkerCount <= CallWorkerCount)
                return false;

            var res = game.CUnitController.HeroCanCame(self.CurrentState.RequiredWorkers[CallWorkerCount].workerType, self.PlacePos, isAlarm);

            if (!res)
                game.CLevelController.Instance.Bubble.BadClickSound();

            return res;
        }

        public void StartWorking()
        {
            // Counts an arrival without binding a worker to any RequiredWorkers entry.
            ArrivedWorkersCount++;
            if (Work == null)
            {
                StartWork();
            }
        }

        public override void StartWorking(game.IUniversalWorker worker)
        {
            List<RequiredWorker> workers = self.CurrentState.RequiredWorkers;
            int index = workers.FindIndex(w => w.Worker == null && game.CommonIncludes.IsPeopleTypesEqual(w.workerType, worker.worker_type));

            // A worker with no free matching entry is ignored and not counted as arrived.
            if (index < 0)
                return;

            var w = workers[index];
            w.Worker = worker;
            // The entry is copied, changed and written back, which value-type list elements need.
            workers[index] = w;

            worker.SetWorkAnimation(w.Animation, self.CurrentState.WorkTime);

            ArrivedWorkersCount++;
            if (Work == null)
            {
                StartWork();
            }
        }

        public override void CancelInteraction()
        {
            List<RequiredWorker> workers = self.CurrentState.RequiredWorkers;
            // Nothing happens when no one has arrived; otherwise the entry at the last arrived
            // index is released and one call slot is freed.
            if (ArrivedWorkersCount <= 0)
                return;
            
            ArrivedWorkersCount--;
            CallWorkerCount--;
            var w = workers[ArrivedWorkersCount];
            // A released worker leaves its hard work and can be called again.
            if (w.Worker is game.CWorker worker)
                worker.isInactive = false;
            w.Worker.StopWorking(this, false);
            w.Worker = null;
            workers[ArrivedWorkersCount] = w;
        }

        protected override IEnumerator WorkInProgress()
        {
            float workTime = self.CurrentState.WorkTime;
            // Progress runs from 0 to 1 over WorkTime seconds of staffed time; e.g. WorkTime 4 at
            // 60 frames per second takes about 240 frames, and frames with no arrived worker are
            // skipped.
            for (float t = 0; t < 1; t += Time.deltaTime / workTime)
            {
                self.OnStateProgress.Invoke(new EventInfo() { f = t });

                yield return null;

                while (ArrivedWorkersCount <= 0)
                {
                    yield return null;
                }
            }
            self.OnStateProgress.Invoke(new EventInfo() { f = 1 });

            // Clearing Work lets the next arrival start a new job.
            Work = null;
            OnWorkEnd.Invoke();
        }

        public override Vector3 GetWorkersOffset()
        {
            return Vector3.zero;
        }

        private void Update()
        {
            for (int i = 0; i < MaxWorkerCount; i++)
            {
                // The first CallWorkerCount icons are enabled; arrived ones are opaque grey, and
                // called but absent ones are fully transparent.
                Color color = i < ArrivedWorkersCount ? new Color(0.5f, 0.5f, 0.5f, 1) : new Color(0.5f, 0.5f, 0.5f, 0);
                WorkersIcons[i].enabled = i < CallWorkerCount;
                WorkersIcons[i].color = color;
            }
        }

        public void Click()
        {
            Vector2 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // Maps the cursor's x across the collider to a slot. E.g. 3 slots, width 3 and the
            // cursor 2.4 from the left edge give slot 2, so with 3 arrived the last is released;
            // otherwise another worker is requested.
            int n = Mathf.FloorToInt(MaxWorkerCount * (mp.x - Collider2D.bounds.min.x) / Collider2D.bounds.size.x);

            if (ArrivedWorkersCount > n)
            {
                CancelInteraction();
            }
            else
            {
                self.HandleInteraction();
            }
        }

        public void HilightWorkers()
        {
            // Raises the alarm only while someone is working.
            if (ArrivedWorkersCount > 0)
                self.StartAlarm();
        }
    }
}
