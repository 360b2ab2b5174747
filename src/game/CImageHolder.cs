/*
 * Swaps the sprite shown by a SpriteRenderer, or by a UI Image when there is no renderer, among
 * the entries of its Sprites list, tracked by CurrentIndex. SetSpriteByIndex is the single point
 * that changes the picture; the step, random, time-fraction and timed-sequence helpers all reduce
 * to an index passed to it. An optional child holder mirrors every index change, and its list is
 * padded on enable so the mirrored indexes stay in range. Derived classes override
 * SetSpriteByIndex to add effects around the switch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using System;

namespace game
{
    public class CImageHolder : MonoBehaviour
    {
        public List<Sprite> Sprites = new List<Sprite>();
        /// <summary>
        /// Receives the same index as this holder on every change.
        /// </summary>
        [SerializeField]
        private CImageHolder ChildImageHolder;

        protected SpriteRenderer spriteRenderer;
        private Image image;
        
        /// <summary>
        /// Index into Sprites of the sprite on screen; -1 only briefly, when the shown sprite is
        /// not in the list.
        /// </summary>
        protected int CurrentIndex;

        /// <summary>
        /// Writes straight to the SpriteRenderer with no range check and leaves CurrentIndex
        /// unchanged, then passes the same index down to the child.
        /// </summary>
        public void SetSpriteOnValidate(int index)
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = Sprites[index];
            if (ChildImageHolder)
            {
                ChildImageHolder.SetSpriteOnValidate(index);
            }
            
        }

        protected void OnEnable()
        {
            spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            image = gameObject.GetComponent<Image>();
            // With neither a renderer nor an Image there is nothing to drive, so the component
            // removes itself; the child padding below still runs.
            if (!spriteRenderer && !image)
            {
                Destroy(this);
            }
            else
            {
                SetIndex();
            }
            if(ChildImageHolder)
            {
                // Padding with nulls keeps a shorter child list from rejecting indexes the parent
                // accepts; a child slot left null blanks the child's picture.
                while (ChildImageHolder.Sprites.Count < Sprites.Count)
                {
                    ChildImageHolder.Sprites.Add(null);
                }
            }

        }

        private void SetIndex()
        {
            Sprite sprite = spriteRenderer ? spriteRenderer.sprite : image.sprite;
            // Matches the sprite already shown; if it is not in the list, the holder falls back to
            // index 0.
            CurrentIndex = Sprites.FindIndex(s => s == sprite);
            if (CurrentIndex < 0)
            {
                SetSpriteByIndex(0);
            }
        }

        public void SetSpriteBy(int index)
        {
            SetSpriteByIndex(index);
        }

        public virtual bool SetSpriteByIndex(int index)
        {
            // Fetches the renderers when a call arrives before this component has been enabled.
            if (spriteRenderer == null && image == null)
            {
                OnEnable();
            }

            // Returns false and changes nothing for an index outside the list or equal to the
            // current one, so callers can treat false as "reached an end".
            if (index < 0 || index >= (Sprites.Count) || index == CurrentIndex)
            {
                return false;
            }

            if (spriteRenderer)
            {
                spriteRenderer.sprite = Sprites[index];
            }
            else
            {
                image.sprite = Sprites[index];
            }
            CurrentIndex = index;

            // The child is driven through its own SetSpriteByIndex, so an override in the child
            // also runs.
            if (ChildImageHolder)
            {
                ChildImageHolder.SetSpriteByIndex(index);
            }

            return true;
        }

        public bool NextSprite()
        {
            return SetSpriteByIndex(CurrentIndex + 1);
        }

        public bool PrivSprite()
        {
            return SetSpriteByIndex(CurrentIndex - 1);
        }
        
        public void NextSpriteV()
        {
            SetSpriteByIndex(CurrentIndex + 1);
        }
        
        /// <summary>
        /// Циклическое количество спрайтов
        /// </summary>
        public void NextSpriteC()
        {
            // Example with 3 sprites: from index 2 the next index is (2 + 1) % 3 = 0, so it wraps
            // to the first sprite.
            SetSpriteByIndex((CurrentIndex + 1) % Sprites.Count);
        }

        public int GetCount()
        {
            return Sprites.Count;
        }

        public void RandomSprite()
        {
            // Range with int bounds excludes the upper bound; drawing the current index leaves the
            // picture unchanged.
            int index = UnityEngine.Random.Range(0,Sprites.Count);
            SetSpriteByIndex(index);
        }

        /// <summary>
        /// CurrentIndex is reset without changing the sprite, so the sequence starts at index 1 and
        /// assumes sprite 0 is already shown.
        /// </summary>
        public void AutoUpdate(float time)
        {
            CurrentIndex = 0;
            StartCoroutine(SwitchImageByTimer(time));
        }

        public void SetTime(float time)
        {
            // Maps a fraction of 0 to 1 onto the list: with 5 sprites, 0.5 gives 2.0, index 2, and
            // 1 gives index 4.
            float coordinate = time * (Sprites.Count - 1);
            SetSpriteByIndex(Mathf.FloorToInt(coordinate));
        }
        
        private IEnumerator SwitchImageByTimer(float time)
        {
            if(Sprites.Count <= 1 || CurrentIndex >= Sprites.Count)
            {
                yield break;
            }
            // Example: 5 sprites from index 0 over 2 seconds gives 4 steps of 0.5 seconds each.
            int count = Sprites.Count - CurrentIndex - 1;
            float wait_timer = time / count;
            for (int i = 0; i < (count); ++i)
            {
                 yield return new WaitForSeconds(wait_timer);
                 NextSprite();
            }
        }
        
        
    }
}
