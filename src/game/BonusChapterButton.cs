/*
 * Keeps the bonus chapter button locked until level 50 has a medal or map cheats are on, and shows
 * the disabled sprite while it is locked. A click on the locked button shows a requirements
 * tooltip and schedules a coroutine that hides it three seconds later. The lock state is
 * recomputed each time the object is enabled.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class BonusChapterButton : MonoBehaviour, IPointerClickHandler
    {
        public GameObject BonusChapterRequirementsTooltip;

        private Button _button;
        private Image _buttonImage;
        private Sprite _defaultSprite;

        public Coroutine ExecAfterDelay(Action action, float delay = 0.0f)
        {
            if (action == null)
                throw new Exception("action parameter is null inside ExtensionMethods::ExecAtTheEndOfFrame func");

            // The coroutine runs on this component, so deactivating or destroying this object
            // stops it before the action fires.
            return StartCoroutine(ActionExecAfterDelay(delay, action));
        }


        static IEnumerator ActionExecAfterDelay(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action();
        }

        private void Awake()
        {
            _button = GetComponent<Button>();
            _buttonImage = GetComponent<Image>();
            // Saved so OnEnable can restore it after the disabled sprite was shown.
            _defaultSprite = _buttonImage.sprite;
        }

        private void OnEnable()
        {
            var isUnlocked = ProfileProperty.GetLevelMedal(50) > 0;
            isUnlocked |= GameController.IsMapCheats;
            _button.enabled = isUnlocked;
            // Disabling the Button component as well as making it non-interactable leaves clicks
            // to OnPointerClick alone.
            _button.interactable = _button.enabled;

            if (!isUnlocked)
            {
                if (_button.spriteState.disabledSprite != null)
                    _buttonImage.sprite = _button.spriteState.disabledSprite;

                return;
            }
            _buttonImage.sprite = _defaultSprite;
            BonusChapterRequirementsTooltip.gameObject.SetActive(false);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // Returns when the button is unlocked or the tooltip is already showing, so repeated
            // clicks do not stack hide timers.
            if (_button.interactable || BonusChapterRequirementsTooltip.gameObject.activeSelf)
                return;

            BonusChapterRequirementsTooltip.gameObject.SetActive(true);
            ExecAfterDelay(() => { BonusChapterRequirementsTooltip.gameObject.SetActive(false); }, 3);
        }
    }
}
