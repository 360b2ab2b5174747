/*
 * Links an object's animation to its sound, its ToolsActivator and its People movement. It plays
 * clips by index, sets Animator triggers and raises HitEvent on a hit. At animation end it re-arms
 * ToolsActivator and fires FinishAnimation. Awake adds an AudioSource when clips are set, so
 * StartSound has one to play through.
 */
using UnityEngine;
using UnityEngine.Events;


public class AnimationHelper : MonoBehaviour
{
    private bool isFirftAnimationEnd = true; //в анимации с 2 состояниями первая анимация не должна вызывать события конца.

    //фабрика звука
    public AudioClip[] AudioClips;

    public void StartSound(int index)
    {
        game.SoundManager.StartSound(this, GetComponent<AudioSource>(), AudioClips[index]);
    }


    //абстракция анимации
    public void ActivateTrigger(string trigger)
    {
        GetComponent<Animator>().SetTrigger(trigger);
    }

    public void ActivateHitEvent() //событие срабатывает при ударе
    {
        HitEvent.Invoke();
    }

    //вывод события из анимации
    [HideInInspector] public readonly UnityEvent HitEvent = new UnityEvent();


    //другие анимации
    private void AnimationEnd()
    {
        // Only the very first call is ignored, because the flag is never set back to true.
        if (isFirftAnimationEnd)
        {
            isFirftAnimationEnd = false;
            return;
        }

        GetComponent<ToolsActivator>().SetReady();
        GetComponent<Animator>().SetTrigger("FinishAnimation");
    }

    private void RotationTo(float angle)
    {
        // Turns the angle in degrees into a direction in the XY plane and targets the point
        // opposite it: angle 0 gives (1,0,0), so the target is one unit left of the parent.
        var rotaionInRadians = angle * Mathf.Deg2Rad;
        var dir = new Vector3(Mathf.Cos(rotaionInRadians), Mathf.Sin(rotaionInRadians), 0);
        GetComponentInParent<game.People>().NextDirection(transform.parent.position - dir, false);
    }

    private void Awake()
    {
        if (AudioClips.Length != 0 && GetComponent<AudioSource>() == null)
            gameObject.AddComponent<AudioSource>();
    }
}
