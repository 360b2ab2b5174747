/*
 * Runs one hint in a chain of tutorial hints, spawning one arrow per config and waiting for
 * required resources both before starting and before handing over to nextHint. Awake has each hint
 * raise its successor's predecessor count, and chainStart lowers it, so a hint with several
 * predecessors starts only when the last one calls in. Start spawns the arrows hidden, then a
 * coroutine waits two frames and for a left click while time runs before calling StartChain. A
 * hint ends when its timer expires or its arrows all report deactivation; it then destroys its
 * arrows, deactivates and starts its successor. Hints switched off in the profile turn off the
 * whole chain.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CTutorialHint : MonoBehaviour
    {
        public ResourceList needToStart;
        public float timeToEnd;
        public CTutorialHint nextHint;
        public ResourceList needToEnd;

        public TutorialArrowConfig[] TutorialArrowConfigs;
        public CTutorialArrow TutorialArrowPrefrab;
        public bool isPanelTutorial = false;

        protected CTutorialArrow[] TutorialArrows;
        private bool isTimeActiv;
        protected int ActivateArowCount;
        private int pendingPredecessors = 0;
        private bool isChainEnd = false;

        protected bool isStartWate = false;

        void Awake()
        {
            if (nextHint)
                nextHint.pendingPredecessors++;
        }

        protected virtual void Start()
        {
            isTimeActiv = timeToEnd > 0;
            ActivateArowCount = TutorialArrowConfigs.Length;
            TutorialArrows = new CTutorialArrow[ActivateArowCount];
            // i holds the arrow count, and j walks the configs, creating one arrow each parented
            // beside this hint.
            for (int i = ActivateArowCount, j = 0; j < i; j++)
            {
                TutorialArrows[j] = Instantiate(TutorialArrowPrefrab);
                TutorialArrows[j].transform.SetParent(transform.parent);
                TutorialArrows[j].InitializeByParent(this, TutorialArrowConfigs[j]);
            }
            selfShow(false);
            // Freezes the countdown in Update until the hint actually shows.
            isStartWate = true;

            StartCoroutine(DelayedStart());
        }

        protected virtual void StartChain()
        {
            // A hint with pending predecessors is started by its last predecessor's chainStart
            // call, not here.
            if (pendingPredecessors > 0)
                return;

            isChainEnd = !ProfileCommonProperty.CheckShowHint();
            if (isChainEnd)
            {
                chainOff();
                return;
            }

            StartCoroutine(WaitResAndDo(needToStart, () => { chainStart(); }));
        }

        delegate void simpleDeligate();

        void StartChain1()
        {
            if (ProfileProperty.GetLevelMedal(5) > 0 && ProfileProperty.GetAchiment("madjong") > 0)
            {
                ProfileProperty.SetAchiment("madjong", 1);
                chainStart();
            }
        }

        IEnumerator DelayedStart()
        {
            enabled = false;
            yield return null;
            yield return null;
            // Waits for a left click made while time is running, so a paused game does not start
            // the tutorial. Update stays disabled meanwhile.
            while (Time.timeScale <= 0 || !Input.GetMouseButtonDown(0))
                yield return null;
            enabled = true;
            StartChain();
        }

        protected virtual void chainStart()
        {            
            // Decrements on every call, including resource retries, so the count can go below
            // zero. Only a positive count blocks.
            pendingPredecessors--;
            if (pendingPredecessors > 0)
                return;

            if (!ResourseLevelManager.Instance.EnoughResources(needToStart, false))
            {
                StartCoroutine(WaitResAndDo(needToStart, () => { chainStart(); }));
                return;
            }

            // A hint already marked ended only forwards the call to its successor.
            if (isChainEnd)
            {
                if (nextHint)
                    nextHint.chainStart();
                return;
            }

            foreach (CTutorialArrow arr in TutorialArrows)
            {
                arr.Show();
            }
            StartCoroutine(WaiteShow());
            // Lets Update start the countdown.
            isStartWate = false;

            // Passes this hint's panel flag to the parent control.
            transform.parent.GetComponent<CTutorialControl>().isPanelTutorial = isPanelTutorial;
        }

        void Update()
        {
            if (!isTimeActiv)
                return;
            
            if (isStartWate)
                return;
            
            timeToEnd -= Time.deltaTime;
            // Calls GoNextHint once the time is below zero, which lets GoNextHint's time check
            // pass.
            if (timeToEnd < 0)
                GoNextHint();
        }

        protected IEnumerator WaiteShow()
        {
            // The hint's own images appear only once at least one arrow is visible.
            while (TutorialArrows.All((a) => { return !a.IsVisible(); }))
                yield return null;
            selfShow(true);
        }

        void selfShow(bool isOn)
        {
            Image[] imgs = transform.GetComponentsInChildren<Image>(true);
            foreach (Image img in imgs)
            {
                img.gameObject.SetActive(isOn);
            }
        }

        /// <summary>
        /// hide hint by click. Continue game
        /// </summary>
        public void hideHint()
        {
            selfShow(false);
            // Without active arrows, zeroing the timer lets the next Update end a timed hint.
            if (ActivateArowCount <= 0)
            {
                timeToEnd = 0;
            }
        }

        /// <summary>
        /// show the menu for skipping the tutorial
        /// </summary>
        public void SkipTutorial()
        {
            transform.parent.GetComponent<CTutorialControl>().ShowSkipMenu();
        }

        /// <summary>
        /// child arrow reports that it was deactivated
        /// </summary>
        public void ArowDeactiv()
        {
            ActivateArowCount--;
            if(ActivateArowCount <= 0)
            {
                GoNextHint();
            }
        }

        private void GoNextHint()
        {
            // Returns while time remains, so arrows finishing early do not end a timed hint before
            // its timer does.
            if (timeToEnd > 0)
                return;

            if (!ResourseLevelManager.Instance.EnoughResources(needToEnd, false))
            {
                // Runs itself again once the end resources are met.
                StartCoroutine(WaitResAndDo(needToEnd, GoNextHint));
                return;
            }

            foreach (CTutorialArrow arr in TutorialArrows)
            {
                if (arr != null)
                    Destroy(arr.gameObject);
            }

            gameObject.SetActive(false);
            // With predecessors still pending, the successor is not started here. The flag makes a
            // later chainStart forward straight to it.
            if (pendingPredecessors <= 0)
            {
                if (nextHint)
                    nextHint.chainStart();
            }else
                isChainEnd = true;
        }

        private IEnumerator WaitResAndDo(ResourceList need, simpleDeligate p)
        {
            yield return new WaitForEndOfFrame();
            // Waits until the end of the frame, then while the level dialog is open, then at least
            // one more frame until the resources suffice.
            while (CLevelController.Instance.GetComponent<CDialog>().IsActive)
                yield return null;

            do
                yield return null;
            while (!ResourseLevelManager.Instance.EnoughResources(need, false));
            p();
        }

        private void chainOff()
        {
            HintOff();
            // The self-check keeps a hint that points at itself from recursing.
            if (nextHint && nextHint != this)
                nextHint.chainOff();
        }

        public void HintOff()
        {
            selfShow(false);
            if (TutorialArrows == null)
                return;

            foreach (CTutorialArrow arr in TutorialArrows)
            {
                if (arr)
                    Destroy(arr.gameObject);
            }
            // Replaced with an empty array so later loops over the arrows find nothing to show or
            // destroy.
            TutorialArrows = new CTutorialArrow[0];

            gameObject.SetActive(false);
        }
    }
}
