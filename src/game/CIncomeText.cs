/*
 * Pops up a floating income label with a resource icon at a world position. The label grows in,
 * rises one unit and is destroyed. Labels asking for the same exact position are staggered 0.5 s
 * apart through a static table shared by every instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CIncomeText : MonoBehaviour
    {
        static Dictionary<Vector2, float> LastTimes = new Dictionary<Vector2, float>(10);

        [SerializeField] AudioClip putResourses;
        public IEnumerator show(string text, Sprite resSprite, Vector2 pos)
        {
            // Positions left of x = -6 get no label at all.
            if (pos.x < -6) yield break;
            var audioSource = gameObject.AddComponent<AudioSource>();
            // The sound plays when the label is requested, before any stagger wait.
            SoundManager.StartSound(this, audioSource, putResourses, 0f);

            // LastTimes holds the time at which the next label at this position may start.
            float lastTime = LastTimes.ContainsKey(pos) ? LastTimes[pos] : LastTimes[pos] = 0;

            float time = lastTime - Time.time;
            // Example: a label at time 5 shows at once and sets 5.5; a second at 5.1 waits 0.4 s
            // and moves the slot to 6.0; a third at 5.2 waits 0.8 s.
            if (time > 0)
            {
                LastTimes[pos] += 0.5f;
                yield return new WaitForSeconds(time);
            }
            else LastTimes[pos] = Time.time + 0.5f;

            Transform t = gameObject.transform;
            gameObject.SetActive(true);
            gameObject.GetComponent<Text>().text = text;
            t.Find("icon").GetComponent<Image>().sprite = resSprite;
            Vector3 startPos = pos;
            t.localPosition = Vector3.zero;
            // Only x and y come from pos; z is taken from the object after its local position is
            // reset to its parent's origin.
            startPos.z = t.position.z;
            t.position = startPos;
            float scale = 0;
            while (scale <= 1)
            {
                t.localScale = new Vector3(scale, scale, 1);
                yield return null;
                // Scale grows by 3 per second, so the pop-in takes about a third of a second.
                scale += 3 * Time.deltaTime;
            }
            Vector3 endPosition = startPos + new Vector3(0, 1);

            scale = 0;
            while (scale <= 1)
            {
                t.position = Vector3.Lerp(startPos, endPosition, scale);
                yield return null;
                // The rise takes about one second of scaled time; the object is destroyed one
                // second after it is hidden.
                scale += Time.deltaTime;
            }
            gameObject.SetActive(false);
            Destroy(gameObject, 1);
        }
    }
}
