/*
 * Gives each animated copy a random Speed between 0.9 and 1.2 and jumps its Animator forward by
 * about _skipTime seconds at once, so copies do not move in step.
 */
using UnityEngine;

public class AnimatorStartTimeSkiper : MonoBehaviour
{
    [SerializeField] float _skipTime = 1;
    [SerializeField] float _maxTimeDelta = 0.5f;
    void Start()
    {
        var animator = GetComponent<Animator>();
        var speed = UnityEngine.Random.Range(0.9f, 1.2f);
        animator.SetFloat("Speed", speed);
        var time = _skipTime + _maxTimeDelta * UnityEngine.Random.Range(-1, 1);
        animator.Update(time);
    }
}
