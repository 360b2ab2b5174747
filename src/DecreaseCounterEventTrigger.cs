/*
 * Counts down from the serialized count and raises OnCountEnded only when a call lands exactly on
 * zero, so a start of 0 never fires.
 */
using UnityEngine;
using UnityEngine.Events;

public class DecreaseCounterEventTrigger : MonoBehaviour
{
    [SerializeField] int count = 0;
    public UnityEvent OnCountEnded = new UnityEvent();

    public void DecreaseCount()
    {
        count--;
        if(count == 0)
        {
            OnCountEnded.Invoke();
        }
    }
}
