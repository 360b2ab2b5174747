/*
 * Pauses the game and all sound while the menu is enabled, resumes both when it is disabled, and
 * routes menu buttons to scene changes. The simple confirmation panel shows a localized title for
 * a target scene and wires its yes button to that move.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class InGameMenu : MonoBehaviour
    {
        public void showSimplePanel(string scene_name)
        {
            var panel = transform.Find("simple_panel");
            // The title key is the scene name plus "_title", for example "MapScene_title".
            panel.Find("title").GetComponent<Text>().text = TextReplaceController.GetTextByKey(scene_name + "_title");
            panel.GetComponent<Panel>().Open();

            var yesClick = panel.Find("yes_button").GetComponent<Button>().onClick;
            // Clears the previous target so that repeated opens leave only the latest scene on the
            // yes button.
            yesClick.RemoveAllListeners();
            yesClick.AddListener(() => { moveToScene(scene_name); });
        }

        public void moveToScene(string button_name)
        {
            ProfileManager.SetString("AfterCartooneScene", "MapScene");
            // Continue goes to the level's next cartoon when one is set and to the map otherwise.
            // Restart reloads the scene, and any other name is used directly as a scene name.
            if (button_name == "continue_button")
            {
                if (CLevelConfig.Instance && CLevelConfig.Instance.next_cartoon != "")
                {
                    SceneManager.Instance.MoveToScene(CLevelConfig.Instance.next_cartoon);
                    return;
                }

                SceneManager.Instance.MoveToScene("MapScene");
                return;
            }

            if (button_name == "Restart")
            {
                SceneManager.Instance.RestartScene();
                return;
            }

            SceneManager.Instance.MoveToScene(button_name);
        }

        private void OnEnable()
        {
            SoundManager.SetAllSoundPause(true);
            Time.timeScale = 0;
        }

        private void OnDisable()
        {
            SoundManager.SetAllSoundPause(false);
            Time.timeScale = 1;
        }
    }
}
