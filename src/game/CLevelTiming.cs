/*
 * Runs the level clock and the medal countdown. Update adds frame time to game_main_timer, and
 * outside relax mode it also runs a countdown for the current medal. Medal 3 uses
 * CLevelConfig.Gold_time, medal 2 uses 80 s and medal 1 uses 60 s; each expiry plays Timeout,
 * hides that medal's image and drops the medal by one. DelayedStart keeps Update disabled until a
 * left click in an unpaused frame, then raises OnTimerStart. ChangeCurentTimer shifts the
 * countdown from outside, and a negative shift plays a freeze effect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
    public class CLevelTiming : MonoBehaviour
    {   
        public static CLevelTiming Instance { get; private set; }

        /// <summary>
        /// Countdown lengths indexed by medal minus one; Start replaces this array.
        /// </summary>
        private float[] timers = new float[3];
        /// <summary>
        /// Seconds spent toward the current medal's deadline; reset to 0 each time a medal is lost.
        /// </summary>
        private float gameCurrentTimer;
        public float game_main_timer { get; private set; }
        public float externalChangedTime { get; private set; }
        public Image[] medalImages;
        public Image freezeImage;
        public Animator snowParticle;

        public Animator[] medalAnimator;

        /// <summary>
        /// Set by EASY difficulty or StopTimer; it stops the medal countdown but not
        /// game_main_timer.
        /// </summary>
        private bool isRelaxMode = false;
        public int medal { get; private set; }
        public AudioClip Timeout;
        private AudioSource audioSource;
        public UnityEvent OnTimerStart=new UnityEvent();

        void OnEnable() { Instance = this; }
        void OnDestroy() { Instance = null; }


        void Start()
        {
            medal = 3;
            audioSource = gameObject.AddComponent<AudioSource>();
            externalChangedTime = 0;
            timers = new float[] { 60f, 80f, CLevelConfig.Gold_time };
            isRelaxMode = ProfileManager.CurrentProfileDifficulty == DIFFICULTY_NAMES.EASY;
            StartCoroutine(DelayedStart());
            if (isRelaxMode)
            {
                // In relax mode every child object (the medal display) is hidden.
                for (int i = 0; i < transform.childCount; i++)
                    transform.GetChild(i).gameObject.SetActive(false);
            }

        }

        IEnumerator DelayedStart()
        {
            // With the component disabled Update does not run, so neither timer advances until the
            // click.
            enabled = false;
            yield return null;
            yield return null;
            // Waits for a frame in which the game is not paused (timeScale above 0) and the left
            // button goes down.
            while (Time.timeScale <= 0 || !Input.GetMouseButtonDown(0))
            {
                yield return null;
            }
            OnTimerStart.Invoke();
            enabled = true;

        }

        public void StopTimer()
        {
            isRelaxMode = true;
        }

        void Update()
        {
            // main timer - with TimeScale
            game_main_timer += Time.deltaTime;

            // sec timer
            if (isRelaxMode)
                return;

            gameCurrentTimer += Time.deltaTime;
            int medIndex = medal - 1;

            // Once the medal reaches 0, the countdown stops, while game_main_timer keeps running.
            if (medIndex < 0) return;

            float max_timer = timers[medIndex];
            // t is the fraction left: with an 80 s limit and 20 s spent, t = 0.75.
            float t = (max_timer - gameCurrentTimer) / max_timer;
            // fillAmount only ever decreases, so a negative shift that raises t does not refill
            // the image.
            if (medalImages[medIndex].fillAmount > t)
                medalImages[medIndex].fillAmount = t;

            if (t <= 0)
            {
                if (Timeout != null)
                    SoundManager.StartSound(this, audioSource, Timeout);
                medalImages[medIndex].gameObject.SetActive(false);
                if (medalAnimator[medIndex])
                    medalAnimator[medIndex].enabled = true;
                medal--;
                // The next medal's countdown starts from zero, and any overshoot past the deadline
                // is dropped.
                gameCurrentTimer = 0;
            }
        }

        public void ChangeCurentTimer(float delta)
        {
            gameCurrentTimer += delta;
            externalChangedTime += delta;
            // A negative delta lowers the time spent and so pushes the deadline back; it also
            // starts a 10 s freeze effect.
            if (delta < 0)
                StartCoroutine(setFreezePause(10f));
        }

        public IEnumerator setFreezePause(float delta)
        {
            Color _color = freezeImage.color;

            snowParticle.SetBool("isWorking", true);

            // Fades in over about one second of scaled time, holds for delta minus 2 s, then fades
            // out over about one second, so the whole effect lasts about delta seconds.
            for (float f = 0; f <= 1; f += Time.deltaTime)
            {
                _color.a = f;
                freezeImage.color = _color;
                yield return null;
            }
            yield return new WaitForSeconds(delta - 2f);
            snowParticle.SetBool("isWorking", false);
            for (float f = 1; f >= 0; f -= Time.deltaTime)
            {
                _color.a = f;
                freezeImage.color = _color;
                yield return null;
            }
        }
    }
}
