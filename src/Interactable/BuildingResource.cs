/*
 * Builds up a stock of one resource over time for a building and lets the player collect it. State
 * changes of the parent's first child raise the amount added per cycle and start the generation
 * coroutine once. That coroutine adds the amount every GenerateTime seconds, caps the stock and
 * waits while it is full. ResouceTaken removes one collection's worth and hides the collect image
 * and collider when the stock is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Interactable
{
    public class BuildingResource : MonoBehaviour, IObjectComponent
    {
        [SerializeField] private float GenerateTime = 1f;
        [SerializeField] private game.E_UPGRADE_TYPE type;

        [SerializeField] private int UpgradeCount = 1;

        private float curentTime;
        private int curentResCount = 0;
        private int GenerateResorceCount;

        /// <summary>
        /// Stock cap; generation pauses and the sleep marker shows at this value.
        /// </summary>
        private int maxResourceCount = 10;
        /// <summary>
        /// The most taken per collection, and the most offered in the bubble.
        /// </summary>
        private int maxTakenResource = 5;
        [SerializeField] private game.ResourceList BubbleIncom;

        private InteractableObject self;

        private bool isLifeCicleStart;

        private Text resCount;
        private GameObject zzz;
        private Vector3 FinishPosition;

        public void OnStartObject()
        {
            self = gameObject.GetComponent<InteractableObject>();

            self.CurrentState.Incom.Resources = BubbleIncom;

            // The building's phase-0 object is the parent's first child; its state changes, not
            // this object's, drive generation.
            InteractableObject selfFaza0 = transform.parent.GetChild(0).GetComponent<InteractableObject>();
            selfFaza0.OnBubbleInfoUpdate.AddListener(AddBuildingBubbleInfo);
            selfFaza0.OnStateChange.AddListener(i => { UpgradeAndStart(); });

            resCount = GetComponentInChildren<Text>();
            if (resCount.transform.lossyScale.x < 0)
            {
                // For a mirrored text (negative x), x - 2x flips the parent's x scale so the
                // number reads the right way.
                resCount.transform.parent.localScale -= new Vector3(resCount.transform.parent.localScale.x * 2, 0);
            }
            // Runs with an empty stock: the count drops to -5 and clamps to 0, the text is
            // cleared, and the collect image and collider are disabled.
            ResouceTaken();
            zzz = transform.parent.GetChild(0).Find("zzz").gameObject;
            if (zzz.transform.lossyScale.x < 0)
            {
                zzz.transform.localScale = new Vector3(-zzz.transform.localScale.x, zzz.transform.localScale.y, zzz.transform.localScale.z);
            }
            FinishPosition = self.mainImage.transform.position;
        }

        private void UpgradeAndStart()
        {
            GenerateResorceCount += UpgradeCount;
            if (!isLifeCicleStart)
            {
                StartCoroutine(LifeCicle());
            }
        }

        private void AddBuildingBubbleInfo(game.BubbleInfo bubbleInfo)
        {
            bubbleInfo.buildingIncom = BubbleIncom.GetFirstResource();

            bubbleInfo.nowText = GenerateResorceCount.ToString();

            // Shows the value after the next upgrade only within the limit. E.g. UpgradeCount 1
            // and 3 configured upgrades give a limit of 4, so a count of 3 shows 4 and a count of
            // 4 shows nothing. The long cast keeps the product from overflowing int.
            if (GenerateResorceCount + UpgradeCount <= (long)UpgradeCount * game.CLevelConfig.Instance.GetUprgadeCountByType(type) + 1)
                bubbleInfo.afterText = (GenerateResorceCount + UpgradeCount).ToString();

            // The lambda reads the fields live, so the load bar follows curentTime as it grows.
            if (GenerateResorceCount > 0)
                bubbleInfo.getLoad = () => curentTime / GenerateTime;
        }
        private void AddSelfBubbleInfo(game.BubbleInfo bubbleInfo)
        {
            bubbleInfo.incomRes = BubbleIncom;
        }

        private IEnumerator LifeCicle()
        {
            isLifeCicleStart = true;

            while (true)
            {
                curentResCount += GenerateResorceCount;
                if (curentResCount >= maxResourceCount)
                {
                    zzzSetActiv(true);
                    curentResCount = maxResourceCount;
                }

                BubbleIncom[BubbleIncom.GetFirstResource()] = Math.Min(curentResCount, maxTakenResource);
                resCount.text = curentResCount.ToString();
                // The stock equals one cycle's amount only right after growing from empty, so the
                // image flies in; later cycles just pulse the number.
                if (curentResCount == GenerateResorceCount)
                {
                    this.StartCoroutine(AnimateFirstRes(self.mainImage.transform));
                }
                else
                {
                    this.StartCoroutine(AnimateAddRes(resCount.transform));
                }

                curentTime = 0;
                // The timer stays at zero while the stock is full, until ResouceTaken brings it
                // below the cap.
                while (curentResCount >= maxResourceCount)
                {
                    yield return null;
                }
                while (curentTime < GenerateTime)
                {
                    yield return null;
                    curentTime += Time.deltaTime;
                }
            }
        }

        private void zzzSetActiv(bool isActiv)
        {
            if (zzz)
                zzz.SetActive(isActiv);
        }

        public void ResouceTaken()
        {
            zzzSetActiv(false);
            // E.g. a stock of 8 leaves 3, which the bubble then offers; a stock of 4 drops to -1,
            // clamps to 0 and hides the collect image.
            curentResCount -= maxTakenResource;

            if (curentResCount <= 0)
            {
                curentResCount = 0;
            }
            else
            {
                BubbleIncom[BubbleIncom.GetFirstResource()] = curentResCount;
            }

            resCount.text = curentResCount > 0 ? curentResCount.ToString() : "";
            
            EnableSelf(curentResCount > 0);
        }

        private IEnumerator AnimateAddRes(Transform text)
        {
            float half = 0.2f;
            float time = half;
            while (time > -half)
            {
                // Scale rises from 1 to 1.2 and back as time runs from 0.2 to -0.2, a 0.4 second
                // pulse.
                float par = 1 + half - Mathf.Abs(time);
                text.localScale = Vector3.one * par;
                yield return null;
                time -= Time.deltaTime;
            }
        }

        private IEnumerator AnimateFirstRes(Transform image)
        {
            self.mainImage.gameObject.SetActive(true);

            image.transform.position = transform.parent.position + Vector3.back;
            yield return game.MoveCurves.Parabola(image, FinishPosition, 2, false);

            EnableSelf(true);
        }

        private void EnableSelf(bool isEnable)
        {
            self.GetComponent<Collider2D>().enabled = isEnable;
            self.mainImage.gameObject.SetActive(isEnable);
        }

        public void ChangeGenerateTime(float delta)
        {
            // Keeps the same fraction of the cycle done: 0.5 of 1 second with delta 1 becomes 1 of
            // 2 seconds.
            curentTime *= (GenerateTime + delta) / GenerateTime;
            GenerateTime += delta;
        }
    } 
}
