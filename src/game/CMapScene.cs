/*
 * Sets up the level map scene. Awake loads MapLevelData and finds the scrolling "Move" content.
 * Start collects all level buttons, sorts them by LevelID and configures each with the cheat flag,
 * level data and the shared lastLevels dictionary. It then sets up cartoon buttons, checks
 * achievements and scrolls so the standard last level sits at the origin. Finally it shows or
 * hides collection markers, reopens the CE section in collection mode and checks the present room
 * unlock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace game
{
    public class CMapScene : MonoBehaviour
    {
        [SerializeField]
        private AchivmentChecker achivmentChecker;
        [SerializeField]
        private PresentRoom presentRoom;
        public int debug_levels_count = 13;
        public int extra_levels_count = 18;
        public int collections_levels_count = 15;

        /// <summary>
        /// Maps each button type to a LevelButton. InitLevels seeds all three entries with the
        /// highest-ID button, and this same dictionary is passed to each SetSettingButton call.
        /// </summary>
        private Dictionary<LevelButtonType, LevelButton> lastLevels = new Dictionary<LevelButtonType, LevelButton>();

        private RectTransform Move;
        LevelButton[] levelButtons;
        MapLevelData levelData;
        public AudioClip bonusLevelMove;


        void Awake()
        {
            levelData = Resources.Load<MapLevelData>("MapLevelData");
            Move = GameObject.Find("Move").GetComponent<RectTransform>();
        }

        private void InitLevels()
        {
            var parentCe = transform.Find("CE");
            // FindObjectsOfType returns only active objects, so the CE section is switched on just
            // long enough to include its buttons, then switched off again.
            parentCe.gameObject.SetActive(true);
            var levelCollection = FindObjectsOfType<LevelButton>();
            // Sorted ascending, so Last() is the button with the highest LevelID.
            levelButtons = levelCollection.OrderBy(level => level.LevelID).ToArray();
            parentCe.gameObject.SetActive(false);

            lastLevels = new Dictionary<LevelButtonType, LevelButton>
            {
                { LevelButtonType.Standart, levelButtons.Last() },
                { LevelButtonType.Extra, levelButtons.Last() },
                { LevelButtonType.Collections, levelButtons.Last() }
            };
        }

        void Start()
        {
            InitLevels();
            bool isCheat = GameController.IsMapCheats;
            var parentCe = transform.Find("CE");
            parentCe.gameObject.SetActive(true);
            IOrderedEnumerable<CartoonLevelButton> cartoons = FindObjectsOfType<CartoonLevelButton>().OrderBy(cartoon => cartoon.name);
            parentCe.gameObject.SetActive(false);

            FillButton(levelButtons, isCheat);
            SetCartoonButton(cartoons, levelData);
            achivmentChecker.CheckAchivment();

            // Resetting the content first makes the button's world position unshifted; moving the
            // content by minus that position then brings the button to the world origin.
            Move.position = Vector3.zero;
            LevelButton lastPlayedLevel = lastLevels[LevelButtonType.Standart];

            Vector3 pos = lastPlayedLevel.transform.position;
            pos.z = 0;
            Move.position = -pos;
            var scrollRect = Move.parent.parent.GetComponent<ScrollRect>();
            Vector2 scrollPos = scrollRect.normalizedPosition;
            // Clamps each axis to 0..1, so the scroll view does not start beyond its content
            // edges.
            scrollPos = Vector2.Min(Vector2.Max(scrollPos, Vector2.zero), Vector2.one);
            scrollRect.normalizedPosition = scrollPos;
            var isCollection = GameController.IsCollectorMode;
            // The marker shows when level debug_levels_count (13 by default) has a medal, level
            // 1001 has none, and collector mode is on; otherwise the bubble is hidden if found.
            if (ProfileProperty.GetLevelMedal(debug_levels_count) > 0 && ProfileProperty.GetLevelMedal(1001) <= 0 && isCollection)
            {
                if (GameObject.Find("collection_mark"))
                    GameObject.Find("collection_mark").GetComponent<Image>().enabled = true;
            }
            else
                GameObject.Find("collection_bubble")?.gameObject.SetActive(false);
            // When returning from a collection level (number above 1000), clicks the CE button to
            // reopen that section.
            if (isCollection && GameController.CurrentLevelNumber > 1000)
                GameObject.Find("ce_button").GetComponent<Button>().onClick.Invoke();
            presentRoom.CheckUnlock();
        }

        private void SetCartoonButton(IEnumerable<CartoonLevelButton> buttons, MapLevelData data)
        {
            foreach (CartoonLevelButton button in buttons)
            {
                button.SetCartoon(data);
            }
        }

        private void FillButton(IEnumerable<LevelButton> levels, bool isCheat)
        {
            foreach (LevelButton button in levels)
            {
                button.SetSettingButton(isCheat, levelData, lastLevels);
            }
        }

        public void MoveToGame(Button _button)
        {
            SoundManager.StartButtonSound(bonusLevelMove);
            // The scene name is the button's GameObject name.
            SceneManager.Instance.MoveToScene(_button.gameObject.name);
        }
        public void SetAfterCartooneScene(string sceneName)
        {
            ProfileManager.SetString("AfterCartooneScene", sceneName);
        }

        public void MoveToCartoon(Button _button)
        {
            SoundManager.StartButtonSound(bonusLevelMove);
            SceneManager.Instance.MoveToScene(_button.name);
        }

        public void MoveBackToMenu()
        {
            SceneManager.Instance.MoveToScene("MainMenuScene");
        }
        public void ReloadMap()
        {
            SceneManager.Instance.MoveToSceneFast("MapScene");
        }

        public void PlayLastLevel()
        {
            LevelButton lastPlayedLevel = lastLevels[LevelButtonType.Standart];

            // Once level debug_levels_count has a medal, the collection entry is used instead, and
            // the CE section is shown before the button is invoked.
            if (ProfileProperty.GetLevelMedal(debug_levels_count) > 0)
            {
                lastPlayedLevel = lastLevels[LevelButtonType.Collections];
                transform.Find("CE").gameObject.SetActive(true);
            }
            lastPlayedLevel.InvokeLevelButton();
        }
    }
}
