/*
 * A boss that switches darkness on and off with a CTimeBar countdown. When CLevelTiming starts its
 * timer, a spawnTime countdown begins. On completion ChangeDarknessState toggles every darkness
 * holder, clears the timer's listeners and starts the next countdown: darknessActiveTime while
 * darkness is on, spawnTime while it is off. KillBoss breaks this loop, first turning the darkness
 * off if it is on, and RestartBossCycle uses it to begin again from the off state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class Hati : MonoBehaviour
    {
        public UnityEvent OnDarknessActivated = new UnityEvent();

        [SerializeField]
        private List<GameObject> darknessHolders = new List<GameObject>();

        [SerializeField]
        private float spawnTime;
        [SerializeField]
        private float darknessActiveTime;

        [SerializeField]
        private CTimeBar timer;

        private Animator animator;
        private bool isDarknessActive = false;
        
        
        private void Start()
        {
            // Found among children; it receives the "StartDuration" trigger at the start of each
            // spawnTime countdown.
            animator = GetComponentInChildren<Animator>();
            
            if (darknessHolders.Count == 0)
            {
                Debug.LogError("Darkness holders is empty. Add darkness objects to fix.");
            }

            if (!timer)
            {
                Debug.LogError("Timer is empty. Add CTimebar object to fix");
            }

            // Holders start hidden and are shown only while darkness is active.
            foreach (var darknessHolder in darknessHolders)
            {
                darknessHolder.SetActive(false);
            }
            // The loop waits for the level timer; CLevelTiming.Instance must already exist when
            // Start runs.
            CLevelTiming.Instance.OnTimerStart.AddListener(StartNewBossCycle);
        }

        private void StartNewBossCycle()
        {
            StartNextDarknessCycle(spawnTime);
            animator.SetTrigger("StartDuration");
        }

        private void StartNextDarknessCycle(float time)
        {
            // ChangeDarknessState and KillBoss remove all listeners before the next one is added,
            // so one countdown completion leads to one toggle.
            timer.OnTimerComplete.AddListener(ChangeDarknessState);
            timer.StartFilling(time);
        }

        private void ChangeDarknessState()
        {
            foreach (var darknessHolder in darknessHolders)
            {
                // The state before the toggle decides each holder's action. OnDarknessActivated
                // fires once per holder, so three holders give three invocations per activation.
                if (isDarknessActive)
                {
                    darknessHolder.GetComponent<DarknessActivator>().DisableDarknes();
                }
                else
                {
                    darknessHolder.GetComponent<DarknessActivator>().EnableDarkness();
                    
                    OnDarknessActivated.Invoke();
                }
                
                darknessHolder.SetActive(!isDarknessActive);
            }
            
            // Flipped only after the loop, so every holder acts on the same old state.
            isDarknessActive = !isDarknessActive;
            
            timer.OnTimerComplete.RemoveAllListeners();
            
            SetNextState();
        }

        private void SetNextState()
        {
            if (isDarknessActive)
            {
                StartNextDarknessCycle(darknessActiveTime);
                return;
            }
            StartNextDarknessCycle(spawnTime);
            animator.SetTrigger("StartDuration");
        }

        public void RestartBossCycle()
        {
            KillBoss(false);
            // KillBoss(false) leaves the boss object active; the new cycle then starts with
            // darkness off and a spawnTime countdown.
            StartNewBossCycle();
        }

        public void KillBoss(bool withAnimation)
        {
            if (isDarknessActive)
            {
                // Turns the darkness off on death; that call also starts a new timer, which the
                // lines below stop and hide.
                ChangeDarknessState();
            }

            timer.OnTimerComplete.RemoveAllListeners();
            timer.gameObject.SetActive(false);

            if (withAnimation)
            {
                // The death prefab appears at the boss position before the boss object is
                // deactivated.
                Instantiate(CLevelController.Instance.DeathEnemyAnimationPrefab).transform.position = transform.position;
                gameObject.SetActive(false);
            }
        }
    }
}
