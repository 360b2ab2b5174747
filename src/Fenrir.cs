/*
 * Runs a boss cycle of two alternating phases on a CTimeBar once the level timer starts. The
 * duration phase lasts durationTime and sets the StartDuration trigger. The pause phase lasts
 * pauseActiveTime, pauses the weather timer and raises OnAbilityActivated. Each timer completion
 * calls ChangePauseState, which flips isPauseActive, clears the completion listeners and starts
 * the other phase, so the next phase begins with a single listener.
 */
using UnityEngine;
using UnityEngine.Events;

public class Fenrir : MonoBehaviour
{
    public UnityEvent OnAbilityActivated = new UnityEvent();
    [SerializeField] private float durationTime;
    [SerializeField] private float pauseActiveTime;
    [SerializeField] private game.CTimeBar timer;
    private Animator animator;
    private bool isPauseActive;

    private void Start()
    {
        animator = GetComponentInChildren<Animator>();
        if(!timer) 
            Debug.LogError("Timer is empty. Add CTimebar object to fix");
        
        game.CLevelTiming.Instance.OnTimerStart.AddListener(StartNewBossCycle);
    }

    private void StartNewBossCycle() 
    {
        StartNextPauseCycle(durationTime);
        animator.SetTrigger("StartDuration");
    }

    private void StartNextPauseCycle(float time)
    {
         timer.OnTimerComplete.AddListener(ChangePauseState);
         timer.StartFilling(time);
    }

    private void ChangePauseState()
    {
        isPauseActive = !isPauseActive;
        timer.OnTimerComplete.RemoveAllListeners();
        SetNextState();
    }

    private void SetNextState()
    {
        if (isPauseActive)
        {
            StartNextPauseCycle(pauseActiveTime);
            game.CLevelController.Instance.WeatherController.PauseTimer();
            OnAbilityActivated.Invoke();
        }
        else
        {
            game.CLevelController.Instance.WeatherController.UnpauseTimer();
            StartNextPauseCycle(durationTime);
            animator.SetTrigger("StartDuration");
        }
    }

    public void RestartBossCycle()
    {
        // KillBoss runs first so that a pause in progress ends and the weather timer is unpaused
        // before a fresh duration phase begins.
        KillBoss();
        StartNewBossCycle();
    }

    public void KillBoss()
    {
        // A pause in progress ends first (weather unpaused); removing the listeners and hiding the
        // timer after that leaves no phase running.
        if(isPauseActive)
            ChangePauseState();
        timer.OnTimerComplete.RemoveAllListeners();
        timer.gameObject.SetActive(false);
    }
}
