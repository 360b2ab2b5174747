/*
 * Drives one spawned target. After an optional delay it rises by Delta scaled by its own scale,
 * waits, then sinks back, frees its slot and destroys itself. A click ends that cycle early: it
 * invokes Effect, frees the slot and removes the object two seconds later. ControllerStart must
 * run first, since it records the start position and finds the BangGameController used by every
 * later callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace BangGame
{
    public class Target : MonoBehaviour
    {
        public Vector3 Delta = new Vector3(0, 1);
        public float Speed = 1;
        public UnityEvent Effect;

        private BangGameController controller;
        private int PlaceIndex;
        public bool isBlockPlace = true;
        protected Vector3 startPosition;

        public void ControllerStart(int _placeIndex, float startPause = 0)
        {
            startPosition = transform.position;
            controller = UnityEngine.Object.FindObjectOfType<BangGameController>();
            PlaceIndex = _placeIndex;
            StartCoroutine(Life(startPause));
        }
        private IEnumerator Life(float startPause)
        {
            Collider2D collider = GetComponent<Collider2D>();
            // The collider stays off during the start pause, so the target can't be clicked before
            // it starts rising.
            collider.enabled = false;
            yield return new WaitForSeconds(startPause);
            collider.enabled = true;
            yield return Move(startPosition + Vector3.Scale(Delta, transform.localScale), Speed);
            // Stays up for 2 / Speed seconds, so 2 s at Speed 1.
            yield return new WaitForSeconds(2 / Speed);
            collider.enabled = false;
            GetComponentInChildren<Animator>().SetTrigger("bang");
            // An escaped blocking target takes ten seconds off the countdown.
            if (isBlockPlace)
                controller.ChangeTime(-10);
            yield return Move(startPosition, Speed);
            controller.FreePlace(PlaceIndex);
            Destroy(gameObject);
        }

        private void OnMouseUp()
        {
                Effect.Invoke();
            controller.FreePlace(PlaceIndex);
            GetComponent<Collider2D>().enabled = false;
            // Stops Life, so neither an escape penalty nor a second FreePlace can follow the
            // click.
            StopAllCoroutines();
            Destroy(gameObject, 2);
     
        }

        public void AddScore()
        {
            Debug.Log("AddScore");
            controller.ChangeScore(1);
        }

        public void SubScore()
        {
            Debug.Log("SubScore");
            controller.ChangeScore(-1);
        }

        protected virtual IEnumerator Move(Vector3 to, float speed)
        {
            Vector3 start = transform.position;
            // The trip lasts distance / speed seconds; for example, distance 2 at speed 1 takes 2 s.
            speed /= (start - to).magnitude;
            for (float t = 0; t < 1; t += Time.deltaTime * speed)
            {
                transform.position = Vector3.Lerp(start, to, t);
                yield return null;
            }
            // The loop ends with t just under 1, so the position is snapped to the exact
            // destination.
            transform.position = to;
        }
    }
}
