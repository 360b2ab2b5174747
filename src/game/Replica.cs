/*
 * Shows one dialogue line: the text goes into the child Text, and the speaker's Spine animation
 * plays beside it. One animation object per speaker is created the first time that speaker is
 * used, then cached under _animationPlace and reused. Only the latest speaker's animation stays
 * active, and each line fires that speaker's Animator trigger.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class Replica : MonoBehaviour
    {
        [SerializeField]
        private Transform _animationPlace;
        private List<SkeletonMecanim> _animations = new List<SkeletonMecanim>();
        private Text _replicaText;
        private SkeletonMecanim _activeAnimation;

        private void Awake()
        {
            _replicaText = GetComponentInChildren<Text>();
        }

        public bool IsTheSame(Speaker speaker)
        {
            // Compares against the animation currently shown; before any line has been set this
            // passes null.
            return speaker.CompareWith(_activeAnimation);
        }

        public void SetReplica(string replica, Speaker speaker)
        {
            Activate(speaker);
            _replicaText.text = replica;
        }

        private void Activate(Speaker speaker)
        {
            gameObject.SetActive(true);
            SetActiveMecanim(speaker);
            _activeAnimation.GetComponent<Animator>().SetTrigger(speaker.GetTrigger());
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        private void SetActiveMecanim(Speaker speaker)
        {
            var speakAnimation = FindOrAdd(speaker);
            // Hides the previous speaker's animation; on the first call none exists yet.
            _activeAnimation?.gameObject.SetActive(false);
            _activeAnimation = speakAnimation;
            _activeAnimation.gameObject.SetActive(true);
        }

        private SkeletonMecanim FindOrAdd(Speaker speaker)
        {
            var speak = _animations.Find(a => speaker.CompareWith(a));
            if (speak != null)
            {
                return speak;
            }
            // The copy is placed in local space and then enlarged 100 times relative to the
            // prefab: a prefab scale of 0.01 becomes 1, and the local position is multiplied by
            // 100 as well.
            speak = Instantiate<SkeletonMecanim>(speaker.Animation, _animationPlace, false);
            speak.transform.localPosition *= 100;
            speak.transform.localScale = speaker.Animation.transform.localScale * 100;
            _animations.Add(speak);
            return speak;
        }
    }
}
