/*
 * Shows a radial panel of choice buttons next to a building, one per BubbleInfo, and reports a
 * click back to the sender as an index. ShowPanel moves the panel to the first info's position,
 * arranges the buttons on an arc pointing away from crowded edges, and wires each button's click,
 * picture and hover bubble. Start must have run first, since it sets the shared Instance and the
 * RectTransform that ShowPanel and HidePanel move. HidePanel moves the panel to a fixed far
 * position instead of deactivating it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class BuildingPanel : MonoBehaviour
    {
        public static BuildingPanel Instance;

        List<BubbleInfo> bubbleInfos = new List<BubbleInfo>();
        readonly List<Text> incomeTexts = new List<Text>();
        readonly List<Text> needTexts = new List<Text>();
        readonly List<Image> incomeImage = new List<Image>();
        readonly List<Image> needImage = new List<Image>();
        RectTransform bubbleRectTransform;
        [SerializeField]
        private Text Title;
        private Text nowText;
        private Image nowImage;
        private Text afterText;
        private Image afterImage;

        private Color defaultColor;
        private Color brightColor;

        private void Start()
        {
            Instance = this;
            gameObject.SetActive(true);

            bubbleRectTransform = gameObject.GetComponent<RectTransform>();
        }

        private void Update()
        {

        }

        internal void ShowPanel(IEnumerable<BubbleInfo> _infos, IBuildingPanelUser sender)
        {
            int i = 0;
            bubbleInfos.Clear();
            bubbleInfos.AddRange(_infos);
            // The whole panel uses the first info's position, so the list must not be empty.
            bubbleRectTransform.position = new Vector3(bubbleInfos[0].position.x, bubbleInfos[0].position.y, -10);

            SetButtonsPosition(bubbleRectTransform.anchoredPosition);
            foreach (var button in GetComponentsInChildren<Button>())
            {
                // Copies the counter so each lambda keeps its own index. Buttons are matched to
                // infos by child order, so there must be at least as many infos as buttons.
                int n = i++;
                button.onClick.RemoveAllListeners();
                button.onClick.AddListener(HidePanel);
                button.onClick.AddListener(() => sender.Choice(n));
                Debug.Log(n);
                // The button's second child Image gets the sprite and is dimmed to half alpha when
                // the level lacks the needed resources. The first child Image turns fully
                // transparent in that case.
                var backImage = button.GetComponentsInChildren<Image>()[1];
                backImage.sprite = bubbleInfos[n].bigSprite;
                backImage.transform.localRotation = bubbleInfos[n].imageRotation;
                bubbleInfos[n].bigSprite = null;
                backImage.color = ResourseLevelManager.Instance.EnoughResources(bubbleInfos[n].needRes, false) ?
                    Color.white : new Color(1, 1, 1, 0.5f);
                button.GetComponentsInChildren<Image>()[0].color = ResourseLevelManager.Instance.EnoughResources(bubbleInfos[n].needRes, false) ?
                    Color.white : new Color(1, 1, 1, 0);


                // The info's position is replaced with a point just outside this button, which the
                // hover bubble then uses.
                bubbleInfos[n].position = GetBubblePosition(button.transform);
                bubbleInfos[n].deltaTime = 0.0000001f;


                var trigger = button.GetComponent<EventTrigger>();
                var enterEntry = trigger.triggers.Find((t) => { return t.eventID == EventTriggerType.PointerEnter; });
                enterEntry.callback.RemoveAllListeners();
                // Captured per button so the hover listener shows this button's own info.
                var info = bubbleInfos[n];
                enterEntry.callback.AddListener((_) => { CLevelController.Instance.Bubble.ShowBubble(info); });
                var exitEntry = trigger.triggers.Find((t) => { return t.eventID == EventTriggerType.PointerExit; });
                exitEntry.callback.RemoveAllListeners();
                exitEntry.callback.AddListener((_) => { CLevelController.Instance.Bubble.HideBubble(); });
            }
        }

        private Vector2 GetBubblePosition(Transform button)
        {
            // Offsets from the button along its local direction, scaled by 2 horizontally and 1.5
            // vertically, then one unit down. For example, a button at local (0,160) gives
            // (0,1.5,0) and ends at button.position plus (0,0.5).
            Vector3 r = button.localPosition.normalized;
            r.x *= 2;
            r.y *= 1.5f;
            return button.position + r + Vector3.down * 1;
        }

        private void SetButtonsPosition(Vector3 panelPosition)
        {
            float width = transform.parent.GetComponent<RectTransform>().sizeDelta.x;
            // The middle button points down when the panel is above y 150 and up otherwise. It
            // also turns sideways toward the centre when x is farther than 160 inside half the
            // parent width from the middle. For example, with width 1000 and a panel at (400,200),
            // the direction becomes (-1,-1), normalised to (-0.71,-0.71), and the middle button
            // sits at about (-113,-113).
            var maxAbs = new Vector2(width / 2 - 160, 150);
            Vector2 buttonPosition = new Vector2(0, panelPosition.y > maxAbs.y ? -1 : 1);
            if (System.Math.Abs(panelPosition.x) > maxAbs.x)
                buttonPosition.x = -System.Math.Sign(panelPosition.x);
            buttonPosition.Normalize();
            var buttonPositions = new Vector2[3];
            buttonPositions[1] = buttonPosition * 160;
            int angl = 40;
            // Flips the spread for downward or rightward directions. Buttons 0 and 2 are the
            // middle position rotated by minus and plus this angle.
            angl *= (buttonPosition.y < 0 || buttonPosition.x == 1) ? -1 : 1;
            buttonPositions[2] = RotationToAngle(buttonPositions[1], angl);
            buttonPositions[0] = RotationToAngle(buttonPositions[1], -angl);
            int j = 0;
            foreach (var button in GetComponentsInChildren<Button>())
            {
                button.GetComponent<RectTransform>().anchoredPosition = buttonPositions[j];
                ++j;
            }
        }

        Vector2 RotationToAngle(Vector2 a, float angl)
        {
            Vector2 rez;
            float sinus = Mathf.Sin(Mathf.Deg2Rad * angl);
            float cosinus = Mathf.Cos(Mathf.Deg2Rad * angl);
            // Standard 2D rotation, counterclockwise for a positive angle in degrees.
            rez.x = a.x * cosinus - a.y * sinus;
            rez.y = a.x * sinus + a.y * cosinus;
            return rez;
        }

        public void HidePanel()
        {
            bubbleRectTransform.position = new Vector3(-20f, -20f, 100);
        }
    }
}
