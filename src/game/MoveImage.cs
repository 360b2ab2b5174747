/*
 * Scrolls a ScrollRect by setting its velocity each frame while a direction is held. Calling a
 * direction restarts the speed at zero, Update builds it up to a cap, and StopMove clears the
 * direction so Update stops writing velocity.
 */
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class MoveImage : MonoBehaviour
    {
        private ScrollRect selfScroll;

        private Vector2 direction = Vector2.zero;

        private float speed = 0;

        void Start()
        {
            selfScroll = GetComponent<ScrollRect>();
        }

        public void StopMove()
        {
            direction = Vector2.zero;
            // Update no longer writes velocity after this; the ScrollRect keeps whatever velocity
            // it last had.
            speed = 0;
        }

        public void LeftMove()
        {
            direction = Vector2.left;
            speed = 0;
        }

        public void RightMove()
        {
            direction = Vector2.right;
            speed = 0;
        }

        public void UpMove()
        {
            direction = Vector2.up;
            speed = 0;
        }

        public void DownMove()
        {
            direction = Vector2.down;
            speed = 0;
        }

        void Update()
        {
            if (direction.sqrMagnitude > 0)
            {
                // Speed falls by 10 every frame down to -100; the content moves against the
                // direction, so the view scrolls toward it.
                speed -= 10;
                speed = Mathf.Max(speed, -100);
                // Example: after LeftMove, speed reaches -100 in 10 frames, so velocity becomes
                // (100, 0).
                selfScroll.velocity = speed * direction;
            }
        }
    }
}
