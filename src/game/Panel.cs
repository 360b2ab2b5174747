/*
 * Handles nested UI panels through a Parent link. Opening a child marks the parent as having an
 * active child and disables the parent's buttons; closing the child reverses this. IsCurrent is
 * true only for an active panel with no open child. Escape closes the current panel unless it has
 * no parent or IsIgnoreEsc is set. After the panel's buttons are re-enabled,
 * SetCustomButtonInteraction lets owners change individual buttons again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace game
{
    public class Panel : MonoBehaviour
    {
        public bool IsIgnoreEsc = false;
        public bool IsChildClose = false;
        public GameObject ButtonHolder;
        [HideInInspector]
        public UnityEvent SetCustomButtonInteraction = new UnityEvent();
        private bool _isChildActive;
        [SerializeField]
        private Panel Parent;
        private Button[] _selfButtons;

        public bool IsCurrent { get { return gameObject.activeSelf && !_isChildActive; } }

        private void Awake()
        {
            _isChildActive = false;
            GameObject obj;
            obj = ButtonHolder != null ? ButtonHolder: gameObject;
            // Buttons are gathered once, from ButtonHolder if it is set, otherwise from the panel
            // itself. GetComponentsInChildren skips inactive buttons by default.
            _selfButtons = obj.GetComponentsInChildren<Button>() ?? new Button[] { };
        }

        private void Update()
        {
            // A child closed by Escape sets IsChildClose on its parent. The parent then clears the
            // flag in its own Update instead of also handling the key that frame.
            if (Parent == null || !IsCurrent || IsIgnoreEsc || IsChildClose)
            {
                IsChildClose = false;
                return;
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Parent.IsChildClose = true;
                Close();
            }
        }

        /// <summary>
        /// Открытие текущего окна
        /// </summary>
        public void Open()
        {
            // A panel cannot be opened while its parent is covered by another child.
            if (Parent != null && !Parent.IsCurrent)
            {
                return;
            }
            if (Parent != null)
            {
                Parent._isChildActive = true;
                Parent.SetSelfButtonInteraction(false);
            }
            SetSelfButtonInteraction(true);
            gameObject.SetActive(true); 
        }

        /// <summary>
        /// Закрытие текущего окна
        /// </summary>
        public void Close()
        {
            // Root panels, which have no Parent, never close, and neither do panels that are
            // covered or inactive.
            if (!IsCurrent||Parent == null)
            {
                return;
            }
            Debug.Log(name);
            gameObject.SetActive(false);
            SetSelfButtonInteraction(false);
            if (Parent != null)
            {
                Parent._isChildActive = false;
                Parent.SetSelfButtonInteraction(true);
                Parent.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Выставляет блокировку кнопок внутри окна
        /// </summary>
        /// <param name="isOn"></param>
        private void SetSelfButtonInteraction(bool isOn)
        {
            if (_selfButtons == null)
            {
                // Gathers the buttons on demand when Open or Close runs before this panel's Awake,
                // e.g. on a panel that has never been active.
                Awake();
            }
            foreach (var button in _selfButtons)
            {
                button.interactable = isOn;
            }

            if (isOn)
            {
                SetCustomButtonInteraction.Invoke();
            }
        }
    }
}
