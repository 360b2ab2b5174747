/*
 * Moves the squirrel's bucket between four fixed spots, taken from the first four child
 * transforms, with one movement coroutine at a time. SetState starts a move to a spot by index. A
 * negative state starts the end sequence, after which further calls are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace NutsGame
{
    public class SquirellController : MonoBehaviour
    {
        private readonly Vector3[] positions = new Vector3[4];
        
        public float Speed = 2;
        private Coroutine move;
        /// <summary>
        /// Four values, 0 to 3, the same index range as positions.
        /// </summary>
        [System.Serializable]
        public enum States
        {
            DOWN_LEFT,
            UP_LEFT,
            UP_RIGHT,
            DOWN_RIGHT,
        };


        private Transform bucketTransform;
        private bool isLevelEnd;

        [SerializeField] private AudioClip endClip;

        private void Awake()
        {
            bucketTransform = transform.Find("Bucket");
            for (int i = 0; i < positions.Length; i++)
            {
                // World positions of the first four children, read once in Awake.
                positions[i] = transform.GetChild(i).position;
            }
        }

        public void SetState(int state)
        {
            
            if (isLevelEnd)
            {
                return;
            }
            
            // A running move is stopped so the new one starts from the bucket's current position.
            if (move != null)
            {
                StopCoroutine(move);
            }
            if (state >= 0)
            { 
                move = StartCoroutine (MoveTo(positions[state]));
            }
            else
            {
                move = StartCoroutine(EndLevel());
            }
            
        }

        public IEnumerator EndLevel()
        {
            // The flag is set immediately because StartCoroutine runs the body until its first
            // yield.
            isLevelEnd = true;
            // The bucket goes to x = 0, keeping its y and z. Then the end sound plays on a new
            // AudioSource and the bucket's first child is shown.
            yield return MoveTo(new Vector3(0, bucketTransform.position.y, bucketTransform.position.z));
            
            game.SoundManager.StartSound(this, gameObject.AddComponent<AudioSource>(), endClip);
            bucketTransform.GetChild(0).gameObject.SetActive(true);
        }
        
        public IEnumerator MoveTo(Vector3 to)
        {
            var startPosition = bucketTransform.position;
            // Duration is distance over Speed: 4 units at Speed 2 take 2 seconds, with t advancing
            // by deltaTime / 2 each frame.
            var fullTime = (startPosition - to).magnitude  / Speed;
            
            // A move shorter than one frame snaps straight to the target.
            if (fullTime > Time.deltaTime)
                for (var t = 0f; t < 1f; t += Time.deltaTime / fullTime)
                {
                    bucketTransform.position = Vector3.Lerp(startPosition, to, t);
                    yield return null;
                }
            
            // The final position is set exactly because the loop stops short of t = 1.
            bucketTransform.position = to;
            move = null;
        }
    }
}
