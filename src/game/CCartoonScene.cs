/*
 * Plays a cutscene line by line. Lines come from localized pairs whose key contains StringsKey,
 * and each is shown in the scene's Canvas text until single_string_time passes or the player
 * clicks. Every advance fires the animator's "Next" trigger. After the last line, control passes
 * either to a linked NextCartoon, by activating it and deactivating this object, or to the scene
 * name stored in the profile under "AfterCartooneScene".
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;


namespace game
{
    public class CCartoonScene : MonoBehaviour
    {
        string next_scene;
        [SerializeField]
        string StringsKey;
        string[] strings;
        [SerializeField]
        CCartoonScene NextCartoon;
        [SerializeField]
        private float single_string_time = 10;
        private Animator animator;
        private Text outText;
        private int current_string;
        private float timer;
        private float _lastApplicationFocus = -1;
        private bool isNextSceneActive = false;
        void OnApplicationFocus(bool hasFocus)
        {
            // Losing focus stores -1, which IsClick treats as "ignore input".
            _lastApplicationFocus = hasFocus ? Time.time : -1;
        }
        private void Start()
        {
            animator = GetComponentInChildren<Animator>();
            next_scene = ProfileManager.GetString("AfterCartooneScene","");
            LoadStrings();

            // The text is the child named "Text" of the first Canvas found in this object's own
            // scene.
            outText = FindObjectsOfType<Canvas>().First(c => 
            c.gameObject.scene == this.gameObject.scene).transform.Find("Text")
                .GetComponent<Text>();
            // With no lines, Update still runs, and the first timeout or click goes straight to
            // showNextScene.
            if (strings.Length == 0)
                return;
            current_string = 0;
            outText.text = strings[current_string];
            timer = 0;
            // Treating the start as a focus gain means clicks in the first 0.1 s are ignored.
            OnApplicationFocus(true);
        }

        void LoadStrings()
        {

            strings = (from pair in TextReplaceController.GetPairsContains(StringsKey) select pair.Value).ToArray();
        }
        private void Update()
        {
            timer += Time.deltaTime;
            if (timer >= single_string_time || IsClick())
            {
                nextScene();
            }
        }

        bool IsClick()
        {
            if (_lastApplicationFocus < 0)
                return false;
            // This skips the click that brought focus back to the window.
            if (Time.time - _lastApplicationFocus < .1)
                return false;
            return Input.GetMouseButtonUp(0);
        }

        public void showNextScene()
        {
            outText.text = "";
            if (!gameObject.activeSelf)
                return;
            // Update keeps calling nextScene after the last line while the scene change is in
            // progress; this flag lets the move or hand-over happen only once.
            if (isNextSceneActive)
                return;
            isNextSceneActive = true;
            if (NextCartoon)
            {
                showNextCartoon();
                return;
            }
            SceneManager.Instance.MoveToScene(next_scene);
        }

        void showNextCartoon()
        {
            if (!NextCartoon)
                return;
            NextCartoon.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }


        public void nextScene()
        {
            current_string++;
            animator.SetTrigger("Next");
            if (current_string >= strings.Length)
            {
                showNextScene();
                return;
            }
            outText.text = strings[current_string];
            timer = 0;

        }

    }
}
