/*
 * Opens the level's scroll panel, found on enable even if inactive, with this object's sprite when
 * the left mouse button is released over its collider.
 */
using UnityEngine;


namespace game
{
    public class Scroll : MonoBehaviour
    {
        [SerializeField]
        private Sprite scroll;

        private ScrollPanel scrollPanel;

        private void OnEnable()
        {
            scrollPanel = CLevelController.Instance.GetComponentInChildren<ScrollPanel>(true);
        }

        private void OnMouseOver()
        {
            if (Input.GetMouseButtonUp(0))
            {
                scrollPanel.Show(scroll);
            }
        }
    }
}
