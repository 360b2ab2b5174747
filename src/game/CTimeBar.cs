/*
 * Draws a horizontal progress bar by resizing a SpriteRenderer's width between zero and the width
 * it had at Start. SetFilling draws a fixed fraction and leaves the bar paused. StartFilling shows
 * the bar empty and lets Update grow it over the given seconds, after which the bar hides itself
 * and raises OnTimerComplete.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
    public class CTimeBar : MonoBehaviour
    {

        public UnityEngine.Events.UnityEvent OnTimerComplete = new UnityEvent();
        public SpriteRenderer image;
        private float fillingTime;
        private float timePassed;
        private float fullWidth;
        private bool isPause = true;

        protected void Start()
        {
            image = gameObject.GetComponent<SpriteRenderer>();
            // The width read here stands for a full bar; every later fill is a fraction of it.
            fullWidth = image.size.x;
            gameObject.SetActive(false);
        }

        public void SetFilling(float t)
        {
            // With fillingTime set to 1, t is the fraction itself. A value of 1 or more hides the
            // bar, after clamping it to full.
            fillingTime = 1;
            timePassed = t;
            gameObject.SetActive(true);
            isPause = true;
            if (timePassed >= fillingTime)
            {
                gameObject.SetActive(false);
                timePassed = fillingTime;
            }
            SetImageFilling(timePassed / fillingTime);
        }

        /// <summary>
        /// Derived classes may override this to draw the fraction another way.
        /// </summary>
        protected virtual void SetImageFilling(float f)
        {
            image.size = new Vector2(fullWidth * f, image.size.y);
        }

        public void StartFilling(float time)
        {
            fillingTime = time;
            timePassed = 0;
            gameObject.SetActive(true);
            isPause = false;
        }

        private void Update()
        {
            // Progress stops while the bar is paused or its renderer is disabled.
            if (image.enabled && !isPause)
            {
                timePassed += Time.deltaTime;
                // For example, after StartFilling(4), one second draws a quarter of the full
                // width; at 4 seconds the bar hides and the event fires.
                if (timePassed >= fillingTime)
                {
                    gameObject.SetActive(false);
                    timePassed = fillingTime;
                    OnTimerComplete.Invoke();
                }
                SetImageFilling(timePassed / fillingTime);
            }
        }
    }
}
