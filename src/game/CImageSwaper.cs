/*
 * Extends the sprite holder with a cross-fade: a child renderer created on enable keeps the
 * outgoing sprite and fades out while the main renderer fades the new one in. Every index change
 * goes through the overridden SetSpriteByIndex, so steps, random picks and timed sequences from
 * the base class all animate. AnimateTo walks one index at a time toward a target, leaving time
 * for each fade. The component expects a SpriteRenderer on its object, since it reads
 * spriteRenderer directly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

namespace game
{
    public class CImageSwaper : CImageHolder
    {
        [SerializeField]
        float ApearSpeed = 2.5f;
        [SerializeField]
        float HideWaite = 0.25f;
        [SerializeField]
        float HideSpeed = 5f;

        /// <summary>
        /// White with zero alpha, so fading between it and white changes only transparency.
        /// </summary>
        static readonly Color TransparentColor = new Color(1, 1, 1, 0);
        
        /// <summary>
        /// Draws the previous sprite on top of the same spot during a fade.
        /// </summary>
        private SpriteRenderer SecondSpriteRenderer;

        /// <summary>
        /// The child "SecondSprite" is created on the first enable; later enables reuse it and
        /// clear it.
        /// </summary>
        protected void OnEnable()
        {
            if (SecondSpriteRenderer == null)
            {
                GameObject secondSprite = new GameObject("SecondSprite");
                SecondSpriteRenderer = secondSprite.AddComponent<SpriteRenderer>();
                SecondSpriteRenderer.transform.SetParent(transform);
                SecondSpriteRenderer.transform.localPosition = Vector3.zero;
                SecondSpriteRenderer.transform.localScale = Vector3.one;
            }
            SecondSpriteRenderer.color = TransparentColor;
            // The second renderer must exist before this call, because the base enable can call
            // the overridden SetSpriteByIndex, which writes to it.
            base.OnEnable();
            // Copies layer, material and flips so the old sprite is drawn the same way as the main
            // one.
            SecondSpriteRenderer.gameObject.layer = spriteRenderer.gameObject.layer;
            SecondSpriteRenderer.material = spriteRenderer.material;
            SecondSpriteRenderer.flipX = spriteRenderer.flipX;
            SecondSpriteRenderer.flipY = spriteRenderer.flipY;
        }

        public override bool SetSpriteByIndex(int index)
        {
            // Captured before the base call replaces it, so the second renderer can show the
            // outgoing sprite.
            Sprite currentSprite = spriteRenderer.sprite;
            if (!base.SetSpriteByIndex(index)) return false;
            SecondSpriteRenderer.sprite = currentSprite;
            // While time is stopped no fade starts and the new sprite appears without a
            // transition.
            if (Time.timeScale > 0)
            {
                StartCoroutine(SwitchImage());
            }
            return true;
        }

        public void AnimateTo(int index)
        {
            StartCoroutine(SwitchImages(index));
        }
        
        IEnumerator SwitchImages(int index)
        {
            // Example: from index 1 toward 4 the direction is +1, giving steps 2, 3 and 4; a
            // target equal to the current index does nothing.
            int direction = Math.Sign(index - CurrentIndex);
            while (index != CurrentIndex)
            {
                if( !SetSpriteByIndex(CurrentIndex + direction) )
                    yield break;
                // Waits 1 / ApearSpeed seconds between steps, 0.4 seconds at the default 2.5,
                // which matches the fade-in length.
                for (float waiteTime = 1 / ApearSpeed; waiteTime > 0; waiteTime -= Time.deltaTime)
                {
                    yield return null;
                }
            }
        }

        IEnumerator SwitchImage()
        {
            // The fade-in runs alongside, while this coroutine waits for the fade-out of the old
            // sprite.
            StartCoroutine(ChangeColor(TransparentColor, Color.white, spriteRenderer, 0, ApearSpeed));
            yield return ChangeColor(Color.white, TransparentColor, SecondSpriteRenderer, HideWaite, HideSpeed);
        }

        IEnumerator ChangeColor(Color from, Color to, SpriteRenderer renderer, float waiteTime, float speed)
        {
            renderer.color = from;
            while (waiteTime > 0)
            {
                yield return null;
                waiteTime -= Time.deltaTime;
            }

            // Since t grows by deltaTime × speed, a fade lasts about 1 / speed seconds: 0.4 s at
            // speed 2.5, 0.2 s at speed 5 after a 0.25 s wait.
            for (float t = 0; t < 1; t += Time.deltaTime * speed)
            {
                renderer.color = Color.Lerp(from, to, t);
                yield return null;
            }
            renderer.color = to;
        }
    }
}
