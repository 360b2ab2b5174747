/*
 * Runs a list of UnityEvents either in order on timers or one at a time on demand. Awake fills in
 * missing delays with 1 and scales all delays so they add up to FullTime. The timed chain waits
 * each delay before firing its event and can loop. StartCurrent steps through the events by a
 * separate cursor that the timed chain does not use.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class ChainOfInteraction : MonoBehaviour
    {
        public bool IsLoop;
        public UnityEvent[] Interactions;
        public float[] Times;
        public float FullTime = 1;

        Coroutine chain;

        /// <summary>
        /// Cursor for StartCurrent only; it wraps to 0 after the last event.
        /// </summary>
        int CurrentIndex;
        public void StartCurrent()
        {
            Interactions[CurrentIndex].Invoke();
            ++CurrentIndex;
            if (CurrentIndex >= Interactions.Length)
                CurrentIndex = 0;
        }

        void Awake()
        {
            if (Interactions.Length == 0) return;
        
            //correct time count
            if (Times.Length < Interactions.Length)
            {
                float[] correctedTimes = new float[Interactions.Length];
                Times.CopyTo(correctedTimes, 0);
                for (int i = Times.Length; i < Interactions.Length; ++i)
                {
                    correctedTimes[i] = 1; // user not set value, set all to same
                }

                Times = correctedTimes;
            }

            float fullTimeFromTimers = 0;
            for (int i = 0; i < Interactions.Length; ++i)
            {
                fullTimeFromTimers += Times[i];
            }

            // Delays that total about zero are left as they are, so every event fires without
            // waiting.
            if (fullTimeFromTimers < float.Epsilon)
                return;
            float timeCoefficient = FullTime / fullTimeFromTimers;
            for (int i = 0; i < Interactions.Length; ++i)
            {
                Times[i] *= timeCoefficient;
            }

        }

        public void StartInteraction(float fullTIme)
        {
            FullTime = fullTIme;
            // Re-running Awake on delays already scaled keeps their ratios and rescales them to
            // the new total.
            Awake();
            // Only the last started chain is stored, so StopInteraction stops that one.
            chain = StartCoroutine(StartChain());
        }
        public void StartInteraction()
        {
            chain = StartCoroutine(StartChain());
        }

        public void JustRunAll()
        {
            foreach (var inter in Interactions)
            {
                inter.Invoke();
            }
        }

        public void StopInteraction()
        {
            if (chain == null)
                return;
            StopCoroutine(chain);
        }

        IEnumerator StartChain()
        {
            do
            {
                bool waited = false;
                for (int i = 0; i < Interactions.Length; ++i)
                {
                    if (Times[i] > float.Epsilon)
                    {
                        waited = true;
                        // The delay comes before its event, so the first event fires only after
                        // its delay.
                        yield return new WaitForSeconds(Times[i]);
                    }
                    Interactions[i].Invoke();
                }
                // A looping pass that waited nowhere yields a frame, so the loop never holds the
                // main thread.
                if (IsLoop && !waited)
                    yield return null;
            } while (IsLoop);
        }
    }
}
