/*
 * Drives a guide panel that pages through 65 levels, 50 standard then 15 collection, in groups as
 * large as the number of Text labels under Levels. Start caches the UI parts and selects either
 * the level being played or index 0. setCurentIndex switches group when needed, moves the pointer,
 * highlights the chosen label and loads that level's sprite and guide texts. moveGroup and
 * SetActivIndexByCurentGroup are the entry points that shift the group or pick a label inside it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace game
{
    public class GuidePanelController : MonoBehaviour
    {
        int StandartLevelCount = 50;
        int ColectionLevelCount = 15;
        /// <summary>
        /// Starting outside 0..64 means the first setCurentIndex call never returns early, while
        /// 10000 % TextsLength still indexes a real label to recolour black.
        /// </summary>
        int curtentIndex = 10000;
        /// <summary>
        /// Starting at -1 makes the first setGroupIndex call always relabel the texts.
        /// </summary>
        int groupIndex = -1;

        public Transform Strings;
        public AudioClip BookClip;

        private AudioSource audioSource;
        string Level = "Level";

        private Text[] Texts;
        private Text CurentLevel;
        Text GuideTasks;
        Text GuideStrings;
        Image ScreenImage;

        RectTransform PointerTransform;

        int TextsLength;
        int AllCount;

        Button ButtoUp;
        Button ButtonDown;
        Scrollbar ScrollbarVertical;

        void Start()
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            AllCount = StandartLevelCount + ColectionLevelCount;
            CurentLevel = transform.Find("CurentLevel").GetComponent<Text>();
            ScreenImage = transform.Find("ScreenImage").GetComponent<Image>();
            GuideTasks = Strings.Find("task_body").GetComponent<Text>();
            GuideStrings = Strings.Find("strategy_body").GetComponent<Text>();

            var upPanelTransform = transform.Find("Levels");
            Texts = upPanelTransform.GetComponentsInChildren<Text>();
            PointerTransform = upPanelTransform.Find("Pointer").GetComponent<RectTransform>();
            ButtoUp = upPanelTransform.Find("ButtonUP").GetComponent<Button>();
            ButtonDown = upPanelTransform.Find("ButtonDown").GetComponent<Button>();

            // Saved so the designer's pointer position can be put back at the end of Start,
            // undoing the move made by setCurentIndex.
            var pointerPosition = PointerTransform.anchoredPosition;

            TextsLength = Texts.Length;
            ScrollbarVertical = gameObject.GetComponentInChildren<ScrollRect>().verticalScrollbar;
            Level = TextReplaceController.GetTextWithParameter(Level, System.String.Empty);
            if (CLevelController.Instance && GameController.CurrentLevelNumber > 0)
            {
                upPanelTransform.gameObject.SetActive(false);
                int level = GameController.CurrentLevelNumber;
                // Numbers above 1000 are collection levels placed after the standard ones, e.g.
                // 1003 becomes 1003 - 1000 - 1 + 50 = 52, and 7 becomes 6.
                level = level > 1000 ? level - 1000 - 1 + StandartLevelCount : level - 1;
                setCurentIndex(level);
            }
            else
            {
                setCurentIndex(0);
            }

            PointerTransform.anchoredPosition = pointerPosition;
        }

        void setCurentIndex(int newIndex)
        {
            if (newIndex < 0)
                return;

            if (newIndex >= AllCount)
                return;

            if (curtentIndex == newIndex)
                return;

            // With 5 labels, index 52 is group 10 and label 2.
            setGroupIndex(newIndex / TextsLength);
            PointerTransform.anchoredPosition = Texts[newIndex % TextsLength].rectTransform.anchoredPosition;
            CurentLevel.text = Texts[newIndex % TextsLength].text;
            // Clears the old highlight before the new label is coloured.
            Texts[curtentIndex % TextsLength].color = Color.black;
            Texts[newIndex % TextsLength].color = Color.cyan;
            SetLoadedSprite(newIndex);
            curtentIndex = newIndex;
            SoundManager.StartSound(this, audioSource, BookClip, 0f);
            // A value of 1 scrolls the guide text back to the top.
            ScrollbarVertical.value = 1;
        }

        void SetLoadedSprite(int index)
        {
            // Reverses the mapping in Start: index 52 gives 1000 + 2 + 1 = 1003, index 6 gives 7.
            string levelName = ((index / StandartLevelCount > 0 ? 1000 : 0) + index % StandartLevelCount + 1).ToString();
            Sprite memSprite = ScreenImage.sprite;
            ScreenImage.sprite = Resources.Load<Sprite>(levelName + "_VH3_Sign");
            // The previous sprite is unloaded only after the new one is assigned.
            if(memSprite)
                Resources.UnloadAsset(memSprite);

            GuideTasks.text = TextReplaceController.GetTextThroughParameter("ToGuideTask", levelName);
            GuideStrings.text = TextReplaceController.GetTextThroughParameter("ToGuideString", levelName);
        }

        void setGroupIndex(int v)
        {
            if (v == groupIndex)
                return;
            // Parks the pointer far off-screen until a label in the new group is selected.
            PointerTransform.anchoredPosition = new Vector2(System.Single.MaxValue, 0);
            groupIndex = v;
            renameAllTexts();
        }

        void renameAllTexts()
        {
            int iindex = groupIndex * TextsLength;
            for (int j = 0; j < TextsLength; j++)
            {
                // Index 52 with 50 standard levels yields Level + "B" + 3.
                Texts[j].text = Level + (iindex / StandartLevelCount > 0 ? "B" : "") + ((iindex % StandartLevelCount) + 1);
                iindex++;
            }
        }

        public void SetActivIndexByCurentGroup(int i)
        {
            // i is the label's position inside the current group.
            setCurentIndex(i + (groupIndex * TextsLength));
        }

        public void moveGroup(int to)
        {
            int newGroupIndex = groupIndex + to;
            if (newGroupIndex < 0)
                return;

            // Group count is AllCount / TextsLength rounded down, e.g. 65 / 5 = 13 groups numbered
            // 0 to 12.
            if (newGroupIndex >= (AllCount / TextsLength))
                return;

            // Each arrow button is disabled once no group lies beyond it.
            ButtoUp.interactable = (newGroupIndex - 1) >= 0;
            ButtonDown.interactable = (newGroupIndex + 1) < (AllCount / TextsLength);

            setGroupIndex(newGroupIndex);
        }
    }
}
