/*
 * Controls the tutorial canvas: it binds the canvas to the main camera, raises or lowers its
 * sorting order depending on whether a level UI panel is open, opens the skip menu, and turns
 * every hint off when the tutorial is switched off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class CTutorialControl : MonoBehaviour
    {
        private Canvas _canvas;
        [SerializeField]
        private Panel _skipMenu;
        public bool isPanelTutorial { get; set; }

        void OnValidate()
        {
            // Uses the first object tagged MainCamera as the canvas camera.
            GetComponent<Canvas>().worldCamera = GameObject.FindGameObjectsWithTag("MainCamera")[0].GetComponent<Camera>();
        }

        void Start()
        {
            _canvas = gameObject.GetComponent<Canvas>();
        }

        public void ShowSkipMenu()
        {
            _skipMenu.Open();
        }

        public void OffTutorial()
        {
            // Saves the setting first, then switches off every hint under this object, inactive
            // ones included.
            ProfileCommonProperty.SetShowHint(false);
            allHintOff();
        }

        void allHintOff()
        {
            CTutorialHint[] hintArray = gameObject.GetComponentsInChildren<CTutorialHint>(true);
            foreach (CTutorialHint hint in hintArray)
                hint.HintOff();
        }

        void Update()
        {
            bool isPanelVisible = CLevelController.Instance.IsUIPanelVisible();
            // Set every frame: order 19 while a level UI panel is visible, 21 otherwise.
            _canvas.sortingOrder = isPanelVisible ? 19 : 21;
        }
    }
}
