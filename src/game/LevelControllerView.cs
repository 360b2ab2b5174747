/*
 * Sets up a level's UI. Init hides the fireworks, writes the level name, caches the result, menu
 * and scroll panels, and opens the start panel. Closing that panel starts the dialog loaded from
 * "Dialogs/" plus the active scene name. IsBaseUIPanelVisible then reports whether any of those
 * overlays is open, so Init must run first.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class LevelControllerView : MonoBehaviour
    {
        GameObject _levelResultsPanel;
        GameObject _inGameMenuPanel;
        GameObject _scrollPanel;
        CDialog _dialogSystem;
        CLevelResult _levelResultPanel;
        public CLevelResult LevelResultPanel => _levelResultPanel;
        public CDialog DialogSystem => _dialogSystem;
        public void Init()
        {
            var fireworks = transform.Find("fireworks");
            if (fireworks != null)
                fireworks.gameObject.SetActive(false);

            var levelNumberTransform = transform.Find("level_number_text");
            // The level name is written only when a TextReplaceController instance exists.
            if (levelNumberTransform != null && TextReplaceController.IsInstance)
            {
                levelNumberTransform.GetComponent<Text>().text =
                    TextReplaceController.GetLevelName(GameController.CurrentLevelNumber);
            }

            _dialogSystem = GetComponent<CDialog>();
            _levelResultsPanel = transform.Find("level_result_panel").gameObject;
            _inGameMenuPanel = transform.Find("in_game_menu").gameObject;
            _scrollPanel = transform.Find("scroll_panel").gameObject;
            // Includes inactive children and takes the first match, so at least one CLevelResult
            // must exist under this object.
            _levelResultPanel = GetComponentsInChildren<CLevelResult>(true)[0];
            var startPanel = GetComponentInChildren<StartPanel>(true);
            var dialog = Resources.Load<LevelDialog>("Dialogs/" + SceneManager.Instance.GetActiveSceneName());
            startPanel.OnStartPanelClose.AddListener(() => { _dialogSystem.MainStart(dialog); });
            startPanel.Open();
        }


        public bool IsBaseUIPanelVisible()
        {
            var dialogIsActive = false;
            var walkthroughIsActive = false;
            if (_dialogSystem)
            {
                dialogIsActive = _dialogSystem.IsActive;
            }

            // The guide panel is optional, and a missing one counts as closed.
            if (transform.Find("Guide_panel"))
            {
                walkthroughIsActive = transform.Find("Guide_panel").gameObject.activeSelf;
            }

            // Non-short-circuit ORs check every panel, and a single open overlay is enough to
            // return true.
            return _scrollPanel.activeSelf |
                   _levelResultsPanel.activeSelf |
                   _inGameMenuPanel.activeSelf |
                   dialogIsActive |
                   _levelResultPanel.gameObject.activeSelf |
                   walkthroughIsActive;
        }
    }
}
