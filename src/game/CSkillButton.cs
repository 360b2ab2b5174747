/*
 * Drives one skill button in the level's skill bar. The controller calls SetParametrs once after
 * Awake to hand over the sprites, the press handler, the cost and the duration. It then calls
 * ControllerUpdate every frame with the stored time, which decides whether the button is usable
 * and plays a ready sound. A press hides the tooltip, runs the controller's handler, and then
 * counts the active overlay down over the skill's duration while the button stays disabled.
 */
using game;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace game
{
    public class CSkillButton : MonoBehaviour
    {
        Image skillImage;
        Image active;

        Button button;
        /// <summary>
        /// The image's colour as authored; hovering swaps it for the fixed colour below, and
        /// leaving restores it.
        /// </summary>
        Color dimColor;
        Color brightColor;

        ParticleSystem particle;

        public float workTime;
        /// <summary>
        /// True while StartSkill counts down; it keeps the button disabled and the overlay visible
        /// whatever the stored time is.
        /// </summary>
        bool isWork = false;

        public AudioClip skill_press_clip;
        public AudioClip skill_stop_clip;
        public AudioClip skill_ready_clip;

        AudioSource audioSource;

        private void Awake()
        {
            audioSource = gameObject.AddComponent<AudioSource>();
            button = GetComponent<Button>();
            skillImage = GetComponent<Image>();
            // The overlay is the first child's Image, and that Image's own first child is the
            // effect object that StartSkill switches on and off.
            active = transform.GetChild(0).GetComponent<Image>();
            particle = gameObject.GetComponentInChildren<ParticleSystem>();

            dimColor = skillImage.color;
            brightColor = new Color(0.5f, 0.5f, 0.5f, 0.25f);
        }

        int needTime;
        Sprite activeSkill;
       
        public void SetParametrs(Sprite _activeSkill, Sprite _inactiveSkill, UnityEngine.Events.UnityAction _delegate, int _needTime, float _workTime)
        {
            workTime = _workTime;
            needTime = _needTime;
            activeSkill = _activeSkill;

            // Listeners run in the order they were added: the tooltip is hidden, the controller's
            // handler spends the time, the countdown starts, and the press sound plays.
            button.onClick.AddListener(OnMouseExit);
            button.onClick.AddListener(_delegate);
            button.onClick.AddListener(() => { StartCoroutine(StartSkill(workTime)); });
            button.onClick.AddListener(() => { SoundManager.StartSound(this, audioSource, skill_press_clip); });
            
            // The button starts disabled; the first ControllerUpdate call decides from the stored
            // time whether to enable it.
            button.interactable = false;
            setSkillBritenes(false);
            skillImage.sprite = _inactiveSkill;
            active.sprite = activeSkill;
            skillImage.SetNativeSize();
        }

        IEnumerator StartSkill(float workTime)
        {
            // With a zero or negative duration there is no countdown, so the button keeps its
            // current state until the next ControllerUpdate call.
            if(workTime <= 0)
            {
                yield break;
            }

            button.interactable = false;

            isWork = true;
            GameObject fx = active.transform.GetChild(0).gameObject;
            fx.SetActive(true);
            // The fill runs from 1 toward 0. For example, with workTime 5, after 2.5 seconds the
            // fill is 0.5.
            for (float curentTime = workTime; curentTime > 0; curentTime -= Time.deltaTime)
            {
                active.fillAmount = curentTime / workTime;
                yield return null;
            }
            isWork = false;
            fx.SetActive(false);
            active.fillAmount = 1;
            SoundManager.StartSound(this, audioSource, skill_stop_clip);
        }

        public void ControllerUpdate(float curentTime)
        {
            button.interactable = (curentTime >= needTime) && !isWork;
            // Subtracting this frame's delta estimates the previous total, so the sound plays only
            // in the frame the threshold is crossed. For example, needTime 20, total 20.01 and
            // delta 0.02 give 19.99 < 20, so it plays; on the next frame it does not.
            if (button.interactable && (curentTime - Time.deltaTime < needTime))
            {
                SoundManager.StartSound(this, audioSource, skill_ready_clip);
            }
            // The overlay shows while the skill is either ready or running, and is hidden
            // otherwise.
            active.gameObject.SetActive(button.interactable || isWork);
        }


        /// <summary>
        /// Unity's mouse message. The tooltip text is looked up by the active sprite's name and
        /// placed 0.5 units above the button.
        /// </summary>
        void OnMouseEnter()
        {
            setSkillBritenes(true);
            BubbleInfo info = new BubbleInfo(TextReplaceController.GetTextByKey(activeSkill.name), transform.position + new Vector3(0, 0.5f, 0));
            info.deltaTime = 0.01f;
            CLevelController.Instance.Bubble.ShowBubble(info);
        }

        /// <summary>
        /// Besides Unity's mouse message, the click listener also calls this, so the tooltip closes
        /// on a press.
        /// </summary>
        void OnMouseExit()
        {
            CLevelController.Instance.Bubble.HideBubble();
            setSkillBritenes(false);
        }

        private void setSkillBritenes(bool isBright)
        {
            skillImage.color = isBright ? brightColor : dimColor;
        }
    }
}
