/*
 * Adds coroutine helpers to any MonoBehaviour that run an action once, either at the end of the
 * current frame or after a delay. Each is started on the given behaviour and returns the
 * Coroutine, so the caller can stop it. Both throw on a null action before starting anything.
 */
using System;
using System.Collections;
using UnityEngine;

namespace game
{

    public static class ExtensionMethods
    {
        public static Coroutine ExecAtTheEndOfFrame(this MonoBehaviour monoBehaviour, Action action)
        {
            if (action == null)
            {
                throw new Exception("action parameter is null inside ExtensionMethods::ExecAtTheEndOfFrame func");
            }

            return monoBehaviour.StartCoroutine(ActionExec(action));
        }

        public static Coroutine ExecAfterDelay(this MonoBehaviour monoBehaviour, Action action, float delay = 0f)
        {
            if (action == null)
            {
                throw new Exception("action parameter is null inside ExtensionMethods::ExecAtTheEndOfFrame func");
            }
            
            return monoBehaviour.StartCoroutine(ActionExecAfterDelay(delay, action));
        }

        private static IEnumerator ActionExec(Action action)
        {
            // Waits until rendering of this frame finishes, so the action sees everything done
            // earlier in the same frame.
            yield return new WaitForEndOfFrame();
            action();
        }

        private static IEnumerator ActionExecAfterDelay(float delay, Action action)
        {
            // WaitForSeconds uses scaled time, so with a timeScale of 0 the action keeps waiting;
            // even the default delay of 0 defers it to a later frame.
            yield return new WaitForSeconds(delay);
            action();
        }
    }
}
