/*
 * Keeps a single on-screen panel active: assigning ActiveOnscreenPanel hides the previous panel
 * and shows the new one. Awake shows InitialActivePanel, and ToMainMenu asks the scene manager for
 * "MainMenuScene".
 */
using UnityEngine;

namespace game
{
    public class PanelCeController : MonoBehaviour
    {
        public GameObject InitialActivePanel;

        private GameObject _activeOnscreenPanel;
        public GameObject ActiveOnscreenPanel
        {
            get { return _activeOnscreenPanel; }
            set
            {
                if (_activeOnscreenPanel != value)
                {
                    _activeOnscreenPanel?.gameObject.SetActive(false);
                }
                _activeOnscreenPanel = value;
                _activeOnscreenPanel.gameObject.SetActive(true);
            }
        }

        void Awake()
        {
            ActiveOnscreenPanel = InitialActivePanel;
        }

        public void ToMainMenu()
        {
            SceneManager.Instance.MoveToScene("MainMenuScene");
        }
    }
}
