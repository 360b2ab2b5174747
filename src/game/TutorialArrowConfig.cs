using UnityEngine.UI;

namespace game
{
    /// <summary>
    /// What one tutorial arrow points at (a button, a button found by name, or a level object) and
    /// after how many clicks or stage changes it goes.
    /// </summary>
    [System.Serializable]
    public class TutorialArrowConfig
    {
        public Button tipButton;
        public string tipObjectName = "";
        public Interactable.InteractableObject universalObject;
        public int stopCount = 1;
        public bool isHide;
    }
}
