/*
 * Switches the animator's avatar to the death avatar whenever the animator enters this state.
 */
using UnityEngine;

public class ChangeAvatar : StateMachineBehaviour
{
    public Avatar avatar_walk;
    public Avatar avatar_death;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.avatar = avatar_death;
    }
}
