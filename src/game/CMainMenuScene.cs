/*
 * Main menu button handlers. Each one sets GameController.CurrentLevelNumber where needed (1 for
 * standard play, 1001 for collection mode) and asks SceneManager for the map or another scene.
 * Opening the collection needs a medal on level 61 unless gameplay cheats are on; otherwise the
 * locked panel opens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CMainMenuScene : MonoBehaviour
    {
        public Text playerName;

        [SerializeField]
        private Panel collection_close_panel;

        [SerializeField]
        private Panel game_mode_panel;

        public void QuitGame()
        {
            Application.Quit();
        }

        public void MoveToMapSceneCollection()
        {
            // A medal on level 61 unlocks collection mode, and the gameplay cheat flag bypasses
            // this check.
            if (ProfileProperty.GetLevelMedal(61) <= 0 && !GameController.IsGamePlayCheats)
            {
                collection_close_panel.Open();

                return;
            }

            // Level numbers above 1000 mark collection levels; CMapScene reads this to open its CE
            // section.
            GameController.CurrentLevelNumber = 1001;
            MoveToMapScene();
        }

        public void MoveToMapSceneStandart()
        {
            GameController.CurrentLevelNumber = 1;
            MoveToMapScene();
        }


        public void MoveToMapScene()
        {
            SceneManager.Instance.MoveToScene("MapScene");
        }

        /// <summary>
        /// Same as MoveToMapSceneCollection, but without the medal check.
        /// </summary>
        public void MoveToMapSceneCE()
        {
            GameController.CurrentLevelNumber = 1001;
            SceneManager.Instance.MoveToScene("MapScene");
        }


        public void MoveToAllCartoonScene()
        {
            SceneManager.Instance.MoveToScene("AllCartoon");
        }

        public void MoveToCollectorContentScene()
        {
            SceneManager.Instance.MoveToScene("CollectorsContent");
        }
    }
}
