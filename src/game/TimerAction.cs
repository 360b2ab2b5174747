/*
 * Counts up to CountTime while unpaused and reports progress through events: the remaining time
 * when playback starts, the fraction reached each frame, and a finish event. On finishing, it
 * resets to zero, hides the sprites under the first two children of "main_image" if present, and
 * pauses or repeats according to IsPauseAfterCount.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class TimerAction : MonoBehaviour
    {
        public bool IsPause;
        public bool IsPauseAfterCount;
        public float CountTime;

        [System.Serializable]
        public class UnityEventF : UnityEvent<float>{}
        public UnityEventF AfterStart;
        public UnityEvent AfterCount;
        public UnityEventF InCount;

        float curentTime;

        public void PlayTimer()
        {
            IsPause = false;
            // Reports the time left: CountTime 5 after 2 seconds gives 3.
            AfterStart.Invoke(CountTime - curentTime);
        }

        public void PauseTimer()
        {
            IsPause = true;
        }

        public void ResetTimer()
        {
            curentTime = 0;
            // Keeps the pause state and reports zero progress.
            InCount.Invoke(0);
        }
        
        public void StopTimer()
        {
            curentTime = 0;
            IsPause = true;
        }


        void Update()
        {
            if (IsPause == false)
            {
                curentTime += Time.deltaTime;
                // On the last frame the fraction can be slightly above 1, because time is not
                // clamped before this call.
                InCount.Invoke(curentTime / CountTime);

                if (curentTime >= CountTime)
                {
                    // Any overshoot past CountTime is dropped, so the next count starts from zero.
                    curentTime = 0;
                    AfterCount.Invoke();

                    var mainImage = transform.Find("main_image");
                    if(mainImage != null)
                    {
                        mainImage.GetChild(0).GetComponentInChildren<SpriteRenderer>().enabled = false;
                        mainImage.GetChild(1).GetComponentInChildren<SpriteRenderer>().enabled = false;
                    }

                    IsPause = IsPauseAfterCount;
                }
            }
        }
    }
}
