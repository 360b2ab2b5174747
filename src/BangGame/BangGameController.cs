/*
 * Runs a target-clicking round. A click spawns a bang effect that lasts one second, and on a fixed
 * interval a wave of targets is spawned from a digit-encoded pattern into free slot positions.
 * Targets call back through FreePlace when they leave a slot, ChangeScore when scored, and
 * ChangeTime when a blocking target escapes. Start picks the round length from the profile
 * difficulty, starts the countdown with FinishGame as its callback and freezes time until Play is
 * called; FinishGame stops further waves and shows the result panel.
 */
using MiniGame;
using game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BangGame
{
    public class BangGameController : MonoBehaviour
    {
        public GameObject prefabBang;
        public float PatternTime = 2;
        public List<int> Pattern;
        /// <summary>
        /// One flag per entry in Positions; true means a new target may be placed there, and only
        /// targets with isBlockPlace set clear it.
        /// </summary>
        private bool[] isFreePosition;
        public List<Transform> Positions = new List<Transform>();
        public List<Target> TargetPrefab;
        private StarScore score;
        private Text scoreText;

        public float PatternTimeLeft { get; private set; }

        /// <summary>
        /// Index of the next Pattern entry to use; wraps to 0 after the last one.
        /// </summary>
        private int patternIndex = 0;
        private Transform TargetsConteiner;

        void Start()
        {
            TargetsConteiner = transform.Find("Targets");
            scoreText = GetComponentInChildren<Text>();
            isFreePosition = new bool[Positions.Count];
            for (int i = 0; i < isFreePosition.Length; i++)
            {
                isFreePosition[i] = true;
            }
            score = gameObject.GetComponentInChildren<StarScore>();
            // Defaults to 80 seconds for any difficulty not listed below.
            float time = 80;
            switch (ProfileManager.CurrentProfileDifficulty)
            {
                case DIFFICULTY_NAMES.NORMAL: time = 100; break;
                case DIFFICULTY_NAMES.EASY: time = 100; break;
                case DIFFICULTY_NAMES.HARD: time = 80; break;
            }

            GetComponentInChildren<CountDownTimer>().StartTimer(time, FinishGame);
            // Time stays frozen until Play. PatternTimeLeft starts at 0 and a zero deltaTime
            // leaves it there, so the first wave still spawns on the first Update.
            Time.timeScale = 0;
        }
        public void Play()
        {
            Time.timeScale = 1;
        }
        public void ChangeTime(float delta)
        {
            GetComponentInChildren<CountDownTimer>().ChangeTime(delta);
        }
        void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
                Vector3 p = Input.mousePosition;
                p = Camera.main.ScreenToWorldPoint(p);
                p.z = -15;
                GameObject curBang = Instantiate<GameObject>(prefabBang, transform);
                curBang.transform.position = p;
                curBang.SetActive(true);
                Destroy(curBang, 1);
            }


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
            // Each pattern entry is read digit by digit from the lowest, and a digit d spawns
            // TargetPrefab[d - 1]. For example, 312 spawns TargetPrefab[1], then [0], then [2],
            // stopping early if free slots run out.
            int curent = Pattern[patternIndex++];
            if (patternIndex >= Pattern.Count)
                patternIndex = 0;
            float pause = 0;
                while (curent > 0 && freeIndexes.Count > 0)
                {
                    Target target = Instantiate<Target>(TargetPrefab[(curent % 10) - 1]);
                    curent /= 10;
                    int freeIndex = getFreeIndex(freeIndexes);
                    target.transform.position = Positions[freeIndex].position;
                    target.transform.localScale = Positions[freeIndex].localScale;
                    // Non-blocking targets leave the slot free; removing the index from
                    // freeIndexes still stops two targets in one wave from sharing it.
                    isFreePosition[freeIndex] &= !target.isBlockPlace;
                    target.ControllerStart(freeIndex, pause);
                    target.transform.SetParent(TargetsConteiner);
                    target.gameObject.SetActive(true);
                    // Staggers the targets in one wave by 0.1 to 0.2 seconds each.
                    pause += Random.Range(0.1f, 0.2f);
                }
        }

        public void ChangeScore(int delta)
        {
            score.ChangeScore(delta);
        }

        internal void FreePlace(int placeIndex)
        {
            isFreePosition[placeIndex] = true;
        }

        private int getFreeIndex(List<int> indexes)
        {
            if (indexes.Count <= 0)
                return -1;

            int randIndex = Random.Range(0, indexes.Count);
            int pos = indexes[randIndex];
            indexes.RemoveAt(randIndex);
            return pos;
        }

        public void FinishGame()
        {
            // A large remaining time keeps Update from spawning any further waves.
            PatternTimeLeft = 100000;
            transform.Find("Minigame_Interface").Find("level_result_panel").GetComponent<ResultPanel>().show();
        }
    }
}
