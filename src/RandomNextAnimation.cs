/*
 * On each entry to its animator state, picks a weighted random index from probabilities and writes
 * it, plus one, to the transitionIndex parameter.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomNextAnimation : StateMachineBehaviour
{
    public List<float> probabilities = new List<float>();
    private float[] probabilitiesSum;
    private int count;
    private void Awake()
    {
        count = probabilities.Count;
        if (count <= 0)
        {
            return;
        }
        // Running sums let a single draw pick by range: weights 1 and 3 give sums 1 and 4, so a
        // draw of 2.5 in [0, 4] selects index 1 and sets transitionIndex to 2.
        probabilitiesSum = new float[count];
        probabilitiesSum[0] = probabilities[0];
        for (int i = 1; i < count; ++i)
        {
            probabilitiesSum[i] = probabilitiesSum[i - 1] + probabilities[i];
        }
    }
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        OnState(animator);
    }

    private void OnState(Animator animator)
    {
        if (count <= 0)
        {
            return;
        }
        float rand = UnityEngine.Random.Range(0, probabilitiesSum[count - 1]);
        int index = 0;
        for (int i = 0; i < count; ++i)
        {
            if (rand < probabilitiesSum[i])
            {
                index = i;
                break;
            }
        }
        animator.SetInteger("transitionIndex", index + 1);
    }
}
