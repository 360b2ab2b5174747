/*
 * Moves a chain of wagons along a railroad. Each wagon links to PreviousWagon, and start and
 * update calls pass down that link, so the chain is driven from one end. Every update advances the
 * wagon's own Move coroutine by hand, one step at a time. The next wagon along the link begins
 * only once the gap reaches half their combined lengths. Move walks the rail parts in turn,
 * interpolating linearly on straight parts and sampling animation clips on curves.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace Interactable
{
    public class Wagon : MonoBehaviour
    {
        [SerializeField] private Wagon PreviousWagon;
        [SerializeField] private float Lengh = 1;
        private float speed;
        protected int currentIndex;
        [SerializeField] private AnimationClip UpRightRotation;
        [SerializeField] private AnimationClip UpToRightUpRotation;
        [SerializeField] private AnimationClip UpRightToRightRotation;
        /// <summary>
        /// Distance travelled since the last restart, used for spacing.
        /// </summary>
        [SerializeField] private float DstFromStart;
        private struct LerpConfig { public float x, y, t; public AnimationClip clip; }
        /// <summary>
        /// Helper object that curve clips are sampled onto; it is created in Start, which must run
        /// before a wagon reaches a curve.
        /// </summary>
        private GameObject go;
        protected IEnumerator SelfMove;

        protected void Start()
        {
            go = new GameObject("trainGo");
            Lengh *= transform.lossyScale.x;
        }

        protected void WagonStartMove(int inc, Railroad railroad, int startRailroad)
        {
            // A new route starts only for a real start index or when none exists; otherwise the
            // existing one continues and DstFromStart is kept.
            if(startRailroad >= 0 || SelfMove == null)
            {
                DstFromStart = 0;
                SelfMove = Move(inc, railroad, startRailroad);
            }
            if (PreviousWagon)
            {
                PreviousWagon.WagonStartMove(inc, railroad, startRailroad);
            }
        }

        protected bool WagonUpdate(float speed)
        {
            this.speed = speed;
            SelfMove.MoveNext();

            // && binds tighter than ||: true with no PreviousWagon, else only when the gap is
            // reached and the rest of the chain also returns true; e.g. lengths 2 and 1 need more
            // than 1.5.
            return !PreviousWagon || DstFromStart > (Lengh + PreviousWagon.Lengh) / 2 && PreviousWagon.WagonUpdate(speed);
        }

        private IEnumerator Move(int inc, Railroad railroad, int startRailroad)
        {
            // With inc zero the wagon never moves.
            if (inc == 0)
                yield break;

            if (startRailroad >= 0)
            {
                transform.position = railroad.GetPart(startRailroad).transform.position;
                currentIndex = startRailroad;
            }

            Vector3 startPosition = transform.position;

            // The sign of inc sets the direction; moving backward uses the part before
            // currentIndex.
            RailPart currentPart = railroad.GetPart(currentIndex + (inc < 0 ? -1 : 0));
            Vector3 endPosition = railroad.GetPart(currentIndex + inc).transform.position;
            endPosition.z = railroad.GetPart(currentIndex + inc).Center.z;
            float distance = currentPart.GetLength();
            float travel = 0f;

            LerpConfig config = GetLerpConfig(currentPart, endPosition - startPosition, inc);


            while (true)
            {
                transform.position = GetLerp(config, startPosition, endPosition, travel / distance);
                transform.GetChild(0).localRotation = GetRotation(config, currentPart.GetDirection(inc), inc);

                travel += Time.deltaTime * speed;
                DstFromStart += Time.deltaTime * speed;
                // Overshoot carries into the next part, so speed stays even across joints; e.g.
                // length 1 and travel 1.1 leave 0.1.
                if (travel >= distance)
                {
                    travel -= distance;
                    currentIndex = currentIndex + inc;
                    startPosition = endPosition;
                    currentPart = railroad.GetPart(currentIndex + (inc < 0 ? -1 : 0));
                    endPosition = railroad.GetPart(currentIndex + inc).transform.position;
                    endPosition.z = railroad.GetPart(currentIndex + inc).Center.z;
                    distance = currentPart.GetLength();

                    config = GetLerpConfig(currentPart, endPosition - startPosition, inc);
                }
                yield return null;
            }
        }

        private Vector3 GetLerp(LerpConfig config, Vector3 startPosition, Vector3 endPosition, float v)
        {
            if (config.clip == null)
            {
                Vector3 res = Vector3.Lerp(startPosition, endPosition, v);
                // Depth follows height through PlaneAngle, offset by the end point's z.
                res.z = res.y * game.CommonIncludes.PlaneAngle + endPosition.z;
                if (endPosition.z > 0)
                    Debug.Log(endPosition.z);
                return res;
            }



            Vector3 result = new Vector3();
            // With t negative the clip plays backward and is anchored at the end point.
            if (config.t < 0)
                v = 1 - v;

            config.clip.SampleAnimation(go, v);

            // The sampled offset is scaled to this wagon and mirrored per axis by the signs in
            // config.
            result = go.transform.localPosition * transform.lossyScale.x;
            result.Scale(new Vector3(config.x, config.y, 0));

            if (config.t < 0)
                result += endPosition;
            else
                result += startPosition;
            result.z = result.y * game.CommonIncludes.PlaneAngle + endPosition.z;

            return result;
        }

        private LerpConfig GetLerpConfig(RailPart part, Vector3 delta, int inc)
        {
            LerpConfig res = new LerpConfig();
            // Equal directions both ways mean a straight part, which leaves clip null.
            if (part.GetDirection(1) == part.GetDirection(-1))
                return res;
            // A move more vertical than horizontal picks the up-to-right-up clip, otherwise the
            // up-right-to-right clip.
            if (Mathf.Abs(delta.x) < Mathf.Abs(delta.y))
                res.clip = UpToRightUpRotation;
            else
                res.clip = UpRightToRightRotation;

            if (RailroadBuilder.IsVertical(part.GetDirection(inc)) || RailroadBuilder.IsHorizontal(part.GetDirection(-inc)))
                res.t = -1;
            else
                res.t = 1;


            res.x = Mathf.Sign(delta.x) * res.t;
            res.y = Mathf.Sign(delta.y) * res.t;

            return res;
        }

        private Quaternion GetRotation(LerpConfig config, RailroadBuilder.Direction nextDirection, int inc)
        {
            // Straight parts face the next direction's angle, offset by 90 degrees times inc.
            if (config.clip == null)
                return Quaternion.Euler(0, RailroadBuilder.GetAngle(nextDirection) - 90 * inc, 0);

            // On curves the sampled yaw is mirrored for negative y and x, and turned 180 degrees
            // when reversed.
            float angle = go.transform.localRotation.eulerAngles.y;
            if (config.y < 0)
                angle = 180 - angle;
            if (config.x < 0)
                angle = -angle;
            if (config.t < 0)
                angle = 180 + angle;

            return Quaternion.Euler(0, angle, 0);
        }
    }
}
