/*
 * Implements a light panel that finishes when all of its colours are switched on by SuperButton
 * presses. Started instances register in a static list, and SuperLogic.ButtonPress forwards each
 * press to every one of them. Each instance maps its colours to the animators of its lights and
 * counts the active ones. It reports that fraction as state progress, or starts work through the
 * WorkerController once every colour is on. It also fills the info bubble with one entry per
 * colour, listing inactive colours as a deficit.
 */
using game;
using System.Collections.Generic;
using UnityEngine;

namespace Interactable
{
    public class SuperLogic : MonoBehaviour, IObjectComponent
    {
        private static List<SuperLogic> AllListener = new List<SuperLogic>();

        [SerializeField]
        SuperButtonType[] Types;

        private void OnValidate()
        {
            // Sets the previously mapped lights back to sprite 0, then rebuilds the colour map.
            Transform lights = transform.Find("main_image").Find("Lights");
            foreach (var item in ColorAnimators)
            {
                item.Value.GetComponent<CImageHolder>()?.SetSpriteOnValidate(0);
            }
            ColorAnimators = new Dictionary<SuperButtonType, Animator>(Types.Length);
            // One colour uses the middle light and two colours use the outer lights. Otherwise
            // each child light takes the colour in order, so Types needs at least as many entries
            // as there are lights.
            if (Types.Length == 1)
            {
                SetColorToLight(lights.GetChild(1), Types[0]);
            }
            else if (Types.Length == 2)
            {
                SetColorToLight(lights.GetChild(0), Types[0]);
                SetColorToLight(lights.GetChild(2), Types[1]);
            }
            else
            {
                for (int i = 0; i < lights.childCount; i++)
                {
                    SetColorToLight(lights.GetChild(i), Types[i]);
                }
            }

        }

        private void Awake()
        {
            // Empties registrations left in the static list from an earlier load.
            if (AllListener.Count > 0)
            {
                AllListener.Clear();
            }
        }
        [SerializeField]
        private UnityEngine.Sprite[] InterfaceColors;

        Dictionary<SuperButtonType, Animator> ColorAnimators = new Dictionary<SuperButtonType, Animator>(0);

        int CurrentActive;
        private InteractableObject Self;

        public void OnStartObject()
        {
            OnValidate();
            AllListener.Add(this);
            Self = GetComponent<InteractableObject>();
            Self.OnBubbleInfoUpdate.AddListener(AddBubbleInfo);
        }

        void OnDestroy()
        {
            // Empties the whole list, not just this instance.
            AllListener.Clear();
        }

        private void SetColorToLight(Transform child, SuperButtonType superButtonType)
        {
            child.GetComponent<CImageHolder>().SetSpriteOnValidate((int)superButtonType);
            // If a colour appears twice in Types, only the last light mapped to it responds.
            ColorAnimators[superButtonType] = child.GetComponent<Animator>();
        }

        public static void ButtonPress(SuperButtonType type, bool isActive)
        {
            foreach (var superLogicListener in AllListener)
            {
                superLogicListener.NewButoonPress(type, isActive);
            }
        }

        private void NewButoonPress(SuperButtonType type, bool isActive)
        {
            // Once every colour is on, further presses are ignored.
            if (CurrentActive >= Types.Length) return;
            Animator animator;
            // Presses of colours this light does not use are ignored, and so is a press that
            // leaves its colour as it is.
            ColorAnimators.TryGetValue(type, out animator);
            if (animator == null || animator.GetBool("isActive") == isActive) return;
            animator.SetBool("isActive", isActive);

            // For example, with 3 colours and 2 active, progress is 2/3. The last colour starts the
            // work instead, which runs the state on to its end.
            CurrentActive += isActive ? 1 : -1;
            if (CurrentActive >= Types.Length)
            {
                Self.workerController.StartWork();
            }
            else
            {
                Self.OnStateProgress.Invoke(new EventInfo { f = (float)CurrentActive / Types.Length });
            }
        }

        internal virtual void AddBubbleInfo(BubbleInfo info)
        {
            var needRes = new ResourceList();
            var needWorkersDeficit = new ResourceList();
            foreach (var item in ColorAnimators)
            {
                // Each active colour counts as 1 and each inactive colour as -1; inactive colours
                // also add 1 to the deficit.
                int value = item.Value.GetBool("isActive") ? 1 : -1;
                needRes.Add(InterfaceColors[(int)item.Key], value);
                if (value < 0)
                {
                    needWorkersDeficit.Add(InterfaceColors[(int)item.Key], 1);
                }
            }
            info.needWorkers = needRes;
            info.needWorkersDeficit = needWorkersDeficit;
        }
    }
}
