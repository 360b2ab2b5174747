/*
 * Drives the minigame HUD as a scene singleton. It finds the timeline, score text and lives panel
 * under GameStatsPanel by child name, and updates score, remaining-time fill and life icons on
 * request. At level end it freezes time and shows the result panel; Replay and Continue hand off
 * to the scene manager.
 */
using UnityEngine;
using UnityEngine.UI;

namespace NutsGame
{
    public class NutsGameInterfaceController : MonoBehaviour
    {
        public static NutsGameInterfaceController Instance;

        public game.CLevelResult LevelResultPanel;
        public GameObject MenuPanel;
        public GameObject GameStatsPanel;

        private Image _timelineImage;
        private Text _scoreText;
        private GameObject _livesPanel;
        private game.SceneManager _sceneManager;
        
        public void InitLevelStats(int lives)
        {
            // When there are more lives than icons, the error is logged and nothing changes.
            if (lives > _livesPanel.transform.childCount)
            {
                Debug.LogError("NutsGameInterfaceController::InitLevelStats - too much lives.");
                return;
            }

            // Icons from index lives onward are hidden; with 5 lives and 6 icons, only the icon at
            // index 5 is hidden.
            for (var i = lives; i < _livesPanel.transform.childCount; i++)
            {
                _livesPanel.transform.GetChild(i).gameObject.SetActive(false);
            }

            UpdateLevelStats(lives, 0, 1f);
        }

        public void UpdateLevelStats(int lives, int score, float timelineFill)
        {
            _scoreText.text = score.ToString();
            _timelineImage.fillAmount = timelineFill;

            for (var i = 0; i < _livesPanel.transform.childCount; i++)
            {
                var animator = _livesPanel.transform.GetChild(i).GetComponent<Animator>();
                // Each icon at or beyond the current life count has its Animator switched on once.
                // With 2 lives, icons 2 and up animate, and none is switched off again.
                if (i >= lives && animator.enabled == false)
                {
                    animator.enabled = true;
                }
            }
        }

        private void Awake()
        {
            // A second instance logs and returns before finding its children, so its own fields
            // stay unset.
            if (Instance != null)
            {
                Debug.LogError("NutsGameInterfaceController Instance already instantiated!");
                return;
            }

            Instance = this;
            LevelResultPanel.gameObject.SetActive(false);

            _timelineImage = GameStatsPanel.transform.Find("timeline").gameObject.GetComponent<Image>();
            _scoreText = GameStatsPanel.transform.Find("score-text").gameObject.GetComponent<Text>();
            _livesPanel = GameStatsPanel.transform.Find("lives-panel").gameObject;
            _sceneManager = game.SceneManager.Instance;
        }

        public void EndLevel(string levelResultText, int medal)
        {
            // A time scale of 0 halts scaled-time updates and any coroutine waiting on scaled time
            // while the panel is shown.
            Time.timeScale = 0f;
           LevelResultPanel.Show(medal, levelResultText);
        }

        public void Replay()
        {
            _sceneManager.RestartScene();
        }

        public void Continue()
        {
            _sceneManager.MoveToScene("MapScene");
        }
    }
}
