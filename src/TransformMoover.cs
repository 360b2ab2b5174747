/*
 * Moves this transform toward a target's position as it was at the call: along a line with MoveTo,
 * or along a parabola with JumpTo, which raises AfterJumpEvent once the jump coroutine finishes.
 * Each call starts a new coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TransformMoover : MonoBehaviour
{
    public UnityEvent AfterJumpEvent;
    public float Speed = 5f;

    public void JumpTo(Transform target)
    {
        StartCoroutine(CallbackJumpTo(target));
    }

    public void MoveTo(Transform target)
    {
        StartCoroutine(game.MoveCurves.Line(transform, target.position, Speed));
    }

    private IEnumerator CallbackJumpTo(Transform target)
    {
        yield return game.MoveCurves.Parabola(transform, target.position, Speed, true);
        AfterJumpEvent.Invoke();
    }
}
