/*
 * Spawns targets on a fixed interval into free slot positions. It uses the same digit-encoded
 * Pattern scheme as BangGameController but has no click effect, countdown, score or result screen.
 * Each Update counts PatternTimeLeft down and, once it is no longer above zero, reloads it and
 * spawns one wave; FreePlace reopens a slot given its index.
 */
using MiniGame;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BangGame
{
    public class TargetController : MonoBehaviour
    {
        public float PatternTime = 2;
        public List<int> Pattern;
        /// <summary>
        /// Parallel to Positions: true while a slot can take a new target; Start sets every entry
        /// to true.
        /// </summary>
        private bool[] isFreePosition;
        public List<Transform> Positions = new List<Transform>();
        public List<Target> TargetPrefab;

        public float PatternTimeLeft { get; private set; }

        private int patternIndex = 0;
        private Transform TargetsConteiner;

        void Start()
        {
            TargetsConteiner = transform.Find("Targets");
            isFreePosition = new bool[Positions.Count];
            for (int i = 0; i < isFreePosition.Length; i++)
            {
                isFreePosition[i] = true;
            }
        }
        void Update()
        {
            PatternTimeLeft -= Time.deltaTime;
            if (PatternTimeLeft > 0)
                return;
            PatternTimeLeft = PatternTime;

            List<int> freeIndexes = new List<int>();
            for (int i = 0; i < Positions.Count; i++)
            {
                if (isFreePosition[i])
                {
                    freeIndexes.Add(i);
                }
            }
            // Digits are consumed from the lowest, so entry 21 spawns TargetPrefab[0] and then
            // TargetPrefab[1], each at a random free slot.
            int curent = Pattern[patternIndex++];
            if (patternIndex >= Pattern.Count)
                patternIndex = 0;
            float pause = 0;
            while (curent > 0 && freeIndexes.Count > 0)
            {
                Target target = Instantiate(TargetPrefab[(curent % 10) - 1]);
                curent /= 10;
                int freeIndex = getFreeIndex(freeIndexes);
                target.transform.position = Positions[freeIndex].position;
                target.transform.localScale = Positions[freeIndex].localScale;
                // Only blocking targets mark the slot as taken; removing the index from
                // freeIndexes keeps one wave from reusing it.
                isFreePosition[freeIndex] &= !target.isBlockPlace;
                target.ControllerStart(freeIndex, pause);
                target.transform.SetParent(TargetsConteiner);
                target.gameObject.SetActive(true);
                pause += Random.Range(0.1f, 0.2f);
            }
        }

        internal void FreePlace(int placeIndex)
        {
            isFreePosition[placeIndex] = true;
        }

        private int getFreeIndex(List<int> indexes)
        {
            // Update only calls this with a non-empty list, so this branch is not reached from
            // there.
            if (indexes.Count <= 0)
                return -1;

            int randIndex = Random.Range(0, indexes.Count);
            int pos = indexes[randIndex];
            indexes.RemoveAt(randIndex);
            return pos;
        }
    }
}
