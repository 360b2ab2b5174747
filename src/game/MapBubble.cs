/*
 * Map speech bubble that moves to a world position, sets its text and flips vertically depending
 * on the sign of the position's y.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MapBubble : MonoBehaviour
    {
        Transform transform;
        Text textUI;
        Transform innerTransform;

        void Awake()
        {
            transform = base.transform;
            textUI = GetComponentInChildren<Text>();
            innerTransform = GetComponentInChildren<Image>().transform;
        }

        public void Show(Vector3 position, string text)
        {
            gameObject.SetActive(true);
            transform.position = position;
            // A y below zero keeps normal scale, so -2 gives 1, while 0 or above gives -1 and
            // mirrors the bubble.
            var yScale = position.y < 0 ? 1 : -1;
            transform.localScale = new Vector3(1, yScale, 1);
            // The inner image receives the same scale as the root.
            innerTransform.localScale = transform.localScale;
            textUI.text = text;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
