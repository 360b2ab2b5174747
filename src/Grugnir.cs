/*
 * Pushes islands off their clicked state over and over. Each round a CTimeBar fills over time
 * seconds. On completion, every island whose current state's first required worker is E_CLICK ends
 * its interaction and moves with NextState(0), OnAbilityActivated fires, the Attack trigger is
 * set, and the round restarts. Coroutines warn shortly before each push.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Interactable;
using game;

public class Grugnir : MonoBehaviour
{
    [SerializeField] private float time;
    [SerializeField] private List<StateController> islandsToPush = new List<StateController>();
    [SerializeField] private Animator targetAnimator;
    [SerializeField] private CTimeBar timer;
    public UnityEvent OnAbilityActivated = new UnityEvent();
    void Start()
    {
        if(!timer)
            timer = GetComponentInChildren<CTimeBar>();
        CLevelTiming.Instance.OnTimerStart.AddListener(StartPushTimer);
    }

    public void StartPushTimer()
    {
        // White resets the red warning colour left from the previous round.
        timer.image.color = Color.white;
        timer.OnTimerComplete.AddListener(() =>
        {
            foreach (StateController island in islandsToPush)
            {
                if (island.CurrentState.RequiredWorkers[0].workerType == E_PEOPLE_TYPE.E_CLICK)
                {
                    island.CurrentState.interaction.EndInteraction.Invoke();
                    island.NextState(0);
                }
            }
            OnAbilityActivated.Invoke();
            targetAnimator.SetTrigger("Attack");
            // Listeners are cleared before the restart adds a new one, so this handler is not left
            // attached.
            timer.OnTimerComplete.RemoveAllListeners();
            StartPushTimer();
        });
        timer.StartFilling(time);
        // Warnings come 2, 1.5 and 1 seconds before the bar fills, so with time 10 they run at 8,
        // 8.5 and 9 seconds. Each one turns the bar red and cancels any interaction started since
        // the last.
        StartCoroutine(ScareEveryone(time-2));
        StartCoroutine(ScareEveryone(time-1.5f));
        StartCoroutine(ScareEveryone(time-1f));
    }

    IEnumerator ScareEveryone(float time)
    {
        yield return new WaitForSeconds(time);
        timer.image.color = Color.red;
        foreach (StateController island in islandsToPush)
        {
            if (island.CurrentState.RequiredWorkers[0].workerType == E_PEOPLE_TYPE.E_CLICK)
            {
                island.GetComponentInChildren<FlyingIsland>().CancelAllInteractions();
            }
        }
        yield return null;
    }
}
