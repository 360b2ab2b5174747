/*
 * Shows a text message in SimpleMessagePanel by activating both this object and that panel; hiding
 * deactivates both.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MessagePanel : MonoBehaviour
    {
        public GameObject SimpleMessagePanel;
        Text _simpleMessagePanelText;
        bool _isInitialized = false;

        void Awake()
        {
            Init();
        }

        void Init()
        {
            // The guard lets ShowMessage set up the text reference even when it is called before
            // Awake has run, such as while the object is still inactive, without repeating the
            // lookup.
            if (!_isInitialized)
            {
                _simpleMessagePanelText = SimpleMessagePanel.gameObject.GetComponentInChildren<Text>();
                _isInitialized = true;
            }
        }

        public void ShowSimpleMessagePanel()
        {
            gameObject.SetActive(true);
            SimpleMessagePanel.gameObject.SetActive(true);
        }
        public void HideSimpleMessagePanel()
        {
            gameObject.SetActive(false);
            SimpleMessagePanel.gameObject.SetActive(false);
        }
        public void ShowMessage(string message)
        {
            Init();
            _simpleMessagePanelText.text = message;
            ShowSimpleMessagePanel();
        }
    }
}
