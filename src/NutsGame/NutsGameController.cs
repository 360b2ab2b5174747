/*
 * Runs a timed catch-the-nut minigame. Each NutGenerator in the scene gets its own common nut and
 * a shared config, and play starts when the start panel closes. A coroutine then ticks every
 * ControlCycleTimeout seconds. On each tick it ends the game when time runs out or lives reach
 * zero, speeds up ripening every RipeAccelerationPeriod, and rolls for a new nut while fewer than
 * MaxSimultaneousNuts generators hold one. Each spawned nut reports back when caught or crushed,
 * which changes score, lives and remaining time. At the end a medal is chosen from the score and
 * shown through the interface controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NutsGame
{
    public class NutsGameController : MonoBehaviour
    {
        public AudioClip CatchNutAudio;
        public AudioClip CrushNutAudio;

        [Space]
        [Header("---------------------------")]
        public Sprite[] CommonNutSprites;

        public Nut CommonNutPrefab;
        public Nut GoodNutPrefab;
        public Nut BadNutPrefab;
        public GameObject Owl;

        [Space]
        [Header("Level Config")]
        public int BronzeNutsMedal = 10;

        public int SilverNutsMedal = 14;
        public int GoldNutsMedal = 18;
        public float BadNutChancePercent = 0.13f;
        public float GoodNutChancePercent = 0.13f;
        public float GoodNutTimeBonus = 0.13f;
        public float InitialRipeTime = 5f;
        public int InitialLives = 3;
        public float TimeOnLevel = 90f;
        public float RipeAccelerationStep = 0.5f;
        public float RipeAccelerationPeriod = 30f; //acceleration step every .. seconds 
        public int MaxSimultaneousNuts = 2;
        public float OwlPeriod = 5f;
        public float OwlDuration = 1f;
        public float OwlProbability = .15f;
        public float ControlCycleTimeout = .1f;

        /// <summary>
        /// The spawn chance per tick. It returns to _initialNutCreationChance after each spawn and
        /// grows by _nutCreationChanceStep after each failed roll.
        /// </summary>
        private float _initialNutCreationChance;
        private float _currentNutCreationChance;
        private float _nutCreationChanceStep = .01f;
        private float _gameplayTimePassed;
        /// <summary>
        /// Index of the next acceleration threshold; with a 30-second period the thresholds are 30,
        /// 60, 90 and so on.
        /// </summary>
        private int _accelerationsCount = 1;
        private Coroutine _controlCycleCoroutine;
        private Coroutine _owlCoroutine;
        private bool _isOwlActive;
        private readonly List<NutGenerator> _nutGenerators = new List<NutGenerator>();
        private NutsGameInterfaceController _interfaceController;
        private int _currentLives;
        private int _score;
        private AudioSource _audioSourceCatch;
        private AudioSource _audioSourceCrush;

        private StartPanel _startPanel;
        private game.CDialog _dialogPanel;

        public void StartGame()
        {
            _interfaceController.InitLevelStats(InitialLives);
            _controlCycleCoroutine = StartCoroutine(ControlCycleCoroutine());
        }

        /// <summary>
        /// Every OwlPeriod seconds, the owl appears with probability OwlProbability for OwlDuration
        /// seconds. _isOwlActive is true only while it shows.
        /// </summary>
        private IEnumerator OwlCoroutine()
        {
            Owl.SetActive(false);

            var waitForOwlDuration = new WaitForSeconds(OwlDuration);
            var waitForOwlPeriod = new WaitForSeconds(OwlPeriod);

            while (true)
            {
                yield return waitForOwlPeriod;

                if (UnityEngine.Random.Range(0f, 1f) <= OwlProbability)
                {
                    _isOwlActive = true;
                    Owl.SetActive(true);
                    yield return waitForOwlDuration;
                    _isOwlActive = false;
                    Owl.SetActive(false);
                }
            }
        }

        private void Awake()
        {
            // Easy difficulty adds two lives before _currentLives is set, so the HUD is
            // initialised with the raised value.
            if (game.ProfileManager.CurrentProfileDifficulty == game.DIFFICULTY_NAMES.EASY)
            {
                InitialLives += 2;
            }
            
            _currentLives = InitialLives;
            
            
         
            _audioSourceCatch = gameObject.AddComponent<AudioSource>();
            _audioSourceCatch.clip = CatchNutAudio;
            _audioSourceCrush = gameObject.AddComponent<AudioSource>();
            _audioSourceCrush.clip = CrushNutAudio;

            _startPanel = GetComponentInChildren<StartPanel>(true);
            _dialogPanel = GetComponent<game.CDialog>();
        
        }

        void Start()
        {
            // Instance is set in the interface controller's Awake, which Unity runs before Start
            // for objects present at load.
            _interfaceController = NutsGameInterfaceController.Instance;
            _nutGenerators.AddRange(FindObjectsOfType<NutGenerator>());

            for (var i = 0; i < _nutGenerators.Count; i++)
            {
                // One common nut is created per generator, 10 units up. CommonNutSprites needs at
                // least as many entries as there are generators.
                var nut = Instantiate(CommonNutPrefab, Vector3.up * 10f, Quaternion.identity);
                nut.SetSprite(CommonNutSprites[i]);

                var config = new NutGenerator.NutGeneratorConfig()
                {
                    CommonNut = nut,
                    BadNut = BadNutPrefab,
                    GoodNut = GoodNutPrefab,
                    BadNutChancePercent = BadNutChancePercent,
                    GoodNutChancePercent = GoodNutChancePercent,
                    RipeTime = InitialRipeTime,
                };
                
                _nutGenerators[i].Init(config);
            }

            // Closing the start panel starts the game and loads the dialog found in Resources
            // under "Dialogs/" plus the active scene name.
            _startPanel.OnStartPanelClose.AddListener(() =>
            {
                StartGame();
                _dialogPanel.MainStart(Resources.Load<game.LevelDialog>("Dialogs/" + game.SceneManager.Instance.GetActiveSceneName()));
            });
            _startPanel.gameObject.SetActive(true);
        }

        private IEnumerator ControlCycleCoroutine()
        {
            var waitForSec = new WaitForSeconds(ControlCycleTimeout);
            
            while (true)
            {
                // Checked before advancing time, so the final tick still shows the bar at or near
                // empty.
                if (_gameplayTimePassed >= TimeOnLevel || _currentLives <= 0)
                {
                    FinishGame();
                    break;
                }
                // Time advances by the fixed tick length, not by measured time.
                _gameplayTimePassed += ControlCycleTimeout;
                
                // With a 30-second period, the tick that crosses 30 speeds up ripening and moves
                // the next threshold to 60.
                if (_gameplayTimePassed >= RipeAccelerationPeriod * _accelerationsCount)
                {
                    _accelerationsCount++;
                    _nutGenerators.ForEach(g => g.AccelerateRipeTime(RipeAccelerationStep));
                }

                ControlCycleAction();
                // The bar shows the remaining fraction: 45 seconds passed of 90 gives 0.5.
                _interfaceController.UpdateLevelStats(_currentLives, _score, 1f - _gameplayTimePassed / TimeOnLevel);

                yield return waitForSec;
            }
        }

        private void FinishGame()
        {
            // Medal 3 at or above GoldNutsMedal, 2 at or above SilverNutsMedal, 1 otherwise. With
            // the defaults, 14 gives 2 and 18 gives 3.
            var medal = _score >= GoldNutsMedal ? 3 : _score >= SilverNutsMedal ? 2 : 1;
            var endLevelText = game.TextReplaceController.GetTextWithParameter("nuts_game_end_level",
                _score.ToString());

            if (game.ProfileManager.CurrentProfileDifficulty == game.DIFFICULTY_NAMES.EASY)
            {
                medal = 3;
            }
            
            // The result appears after 5 seconds, while the squirrel runs its end sequence through
            // state -1.
            StartCoroutine(game.CommonIncludes.DoAfterSeconds(5f, () =>
            {
                _interfaceController.EndLevel(endLevelText, medal);
            }));
            GetComponentInChildren<SquirellController>().SetState(-1);
        }

        private void ControlCycleAction()
        {
            // When enough generators already hold a nut, the tick is skipped and the chance stays
            // unchanged.
            if (_nutGenerators.Count(g => g.IsHaveNut) >= MaxSimultaneousNuts)
                return;

            // A success resets the chance. Each failure adds 0.01, so 50 failures in a row, 5
            // seconds at 0.1 s per tick, add 0.5.
            if (UnityEngine.Random.Range(0f, 1f) <= _currentNutCreationChance)
            {
                GenerateNut();
                _currentNutCreationChance = _initialNutCreationChance;
            }
            else
            {
                _currentNutCreationChance += _nutCreationChanceStep;
            }
        }

        private void GenerateNut()
        {
            // The new nut goes to a random generator that holds none.
            var freeGenerators = _nutGenerators.FindAll(g => !g.IsHaveNut);
            var nut = freeGenerators[UnityEngine.Random.Range(0, freeGenerators.Count)].GenerateNut();

            nut.OnNutCaughtEvent.AddListener(OnNutCaught);
            nut.OnNutCrushedEvent.AddListener(OnNutCrushed);
        }

        private void LoseLife()
        {
            _currentLives--;
            // The HUD updates at once; the game-over check waits for the next tick.
            _interfaceController.UpdateLevelStats(_currentLives, _score, 1f - _gameplayTimePassed / TimeOnLevel);
        }

        private void OnNutCrushed(Nut nut)
        {
            game.SoundManager.StartSound(this, _audioSourceCrush, _audioSourceCrush.clip );
            // Crushing a common or good nut costs a life; crushing a bad one costs nothing.
            switch (nut.Type)
            {
                case Nut.Types.COMMON:
                case Nut.Types.GOOD:
                    LoseLife();
                    break;
            }
        }

        private void OnNutCaught(Nut nut)
        {
            game.SoundManager.StartSound(this, _audioSourceCatch, _audioSourceCatch.clip);
            switch (nut.Type)
            {
                case Nut.Types.COMMON:
                    _score++;
                    break;
                case Nut.Types.GOOD:
                    _score++;
                    // A good nut also extends TimeOnLevel, which raises the bar's remaining
                    // fraction.
                    TimeOnLevel += GoodNutTimeBonus;
                    break;
                case Nut.Types.BAD:
                    // Catching a bad nut costs a life instead of scoring.
                    LoseLife();
                    break;
            }
        }
    }
}
