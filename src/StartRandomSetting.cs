using UnityEngine;

/// <summary>
/// Picks a speed once per behaviour instance in Awake and applies it on each state entry. While the
/// state runs, every update keeps transitionIndex at 1.
/// </summary>
public class StartRandomSetting : StateMachineBehaviour
{
    public float minSpeed = 0.9f;
    public float maxSpeed = 1.2f;
    private float speed;
    private void Awake()
    {
        speed = Random.Range(minSpeed, maxSpeed);
    }

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat("speed", speed);
    }
    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetInteger("transitionIndex", 1);
    }
}
