/*
 * Implements a colour-sequence puzzle. Each pillar has an ordered list of colours, and every
 * button press is appended to a static history shared by all pillars. Each pillar checks the next
 * unchecked press against the colour it expects. A correct press lowers the pillar and advances
 * its state controller; a wrong one raises it back up and sets the state index to 0. Pillars
 * register in OnStartObject, and Awake empties the static lists left from an earlier load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace Interactable
{
    public class Pilar : MonoBehaviour, IObjectComponent
    {
        /// <summary>
        /// Number of colour slots in the image layout, each drawn by a pair of sprite renderers.
        /// </summary>
        private const int typeCount = 5;
        private static List<PilarType> PressHistory = new List<PilarType>(15);
        private static List<Pilar> AllPilars = new List<Pilar>(typeCount);
        [SerializeField]
        private PilarType[] types = new PilarType[] {PilarType.BLUE_PILAR, PilarType.GREEN_PILAR,
        PilarType.PURPLE_PILAR, PilarType.RED_PILAR, PilarType.YELLOW_PILAR};
        /// <summary>
        /// Index into PressHistory of the next press this pillar checks.
        /// </summary>
        private int curentAction;
        /// <summary>
        /// Colours still to match. The expected colour is types[types.Length - curentHeght]: with 5
        /// types, a height of 5 expects types[0], and after one success a height of 4 expects
        /// types[1].
        /// </summary>
        private int curentHeght;
        private Animator animator;
        private StateController self;
        private Coroutine processHistory;
        void Awake()
        {
            if (AllPilars.Count > 0 || PressHistory.Count > 0)
            {
                PressHistory.Clear();
                AllPilars.Clear();
                processHistory = null;
            }
        }
        public void OnStartObject()
        {
            int cutTypeCount = types.Length;
            // A pillar with no colours is not registered and never reacts.
            if (cutTypeCount <= 0) return;
            AllPilars.Add(this);
            curentHeght = cutTypeCount;

            // Copies the original sprites before the renderers are overwritten below. The pair for
            // enum value k sits at 2k and 2k+1.
            Sprite[] sprites = new Sprite[typeCount * 2];
            SpriteRenderer[] renderers = transform.Find("main_image").Find("Pilars").GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < typeCount * 2; i++)
            {
                sprites[i] = renderers[i].sprite;
            }
            // Slots beyond the configured number of colours are hidden, both renderers of each
            // pair.
            for (int i = cutTypeCount; i < typeCount; i++)
            {
                renderers[i * 2].gameObject.SetActive(false);
                renderers[i * 2 + 1].gameObject.SetActive(false);
            }

            for (int i = 0; i < cutTypeCount; i++)
            {
                // Slot i shows the pair of its configured colour; an enum value of 2, for example,
                // takes sprites 4 and 5.
                renderers[i * 2].sprite = sprites[(int)types[i] * 2];
                renderers[i * 2 + 1].sprite = sprites[((int)types[i]) * 2 + 1];
            }

            self = GetComponent<StateController>();
            for (int i = 0; i < cutTypeCount; i++)
            {
                // A non-null special sprite makes StateController.CheckPrice refuse the click, so
                // these states advance only through correct presses. states needs at least as many
                // entries as types.
                self.states[i].Price.SpecialRequirementsSprite = sprites[(int)types[i] * 2];
            }

            animator = GetComponentInChildren<Animator>();
        }

        public void ButtonPressBlue()
        {
            ButtonPress(PilarType.BLUE_PILAR);
        }

        public void ButtonPressGreen()
        {
            ButtonPress(PilarType.GREEN_PILAR);
        }

        public void ButtonPressPurple()
        {
            ButtonPress(PilarType.PURPLE_PILAR);
        }

        public void ButtonPressRed()
        {
            ButtonPress(PilarType.RED_PILAR);
        }

        public void ButtonPressYellow()
        {
            ButtonPress(PilarType.YELLOW_PILAR);
        }

        public void ButtonPress(PilarType type)
        {
            PressHistory.Add(type);
            foreach (var pilar in AllPilars)
            {
                pilar.NewButoonPress();
            }
        }

        private void NewButoonPress()
        {
            // Only one coroutine runs per pillar. Presses added while it runs are picked up by the
            // loop condition, and a finished pillar ignores presses.
            if (processHistory != null) return;
            if (curentHeght <= 0) return;
            processHistory = StartCoroutine(ProcessHistory());
        }

        private IEnumerator ProcessHistory()
        {
            // Waits one second so the animation plays before the state changes.
            float deltaTime = 1;
            do
            {
                //succecs
                if (types[types.Length - curentHeght] == PressHistory[curentAction])
                {
                    curentHeght--;
                    animator.SetTrigger("down");
                    yield return new WaitForSeconds(deltaTime);
                    this.self.NextState(1);

                }
                //фэйл
                else
                {
                    curentHeght = types.Length;
                    animator.SetTrigger("up");
                    yield return new WaitForSeconds(deltaTime);
                    // Sets the index directly, so no state-change events are raised.
                    this.self.currentStateIndex = 0;
                }
                // The wrong press is consumed, not rechecked as the first colour.
                curentAction++;
            } while (curentAction < PressHistory.Count && curentHeght > 0);

            // Cleared so the next press can start a new coroutine.
            processHistory = null;
        }
    }
}
