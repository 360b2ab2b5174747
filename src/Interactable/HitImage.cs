/*
 * Gives visual feedback on an object's image. On Awake it snaps the image to whole pixels and
 * applies the normal tint. The tint, set through the inherited TintColor, has a base color, and
 * effects lay temporary colors over it. The effects, all coroutines, are a scale jump, red flashes
 * for failed interactions and colored highlight pulses.
 */
using game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Interactable
{
    public class HitImage : PropertyBlockHolder
    {
        private static readonly string MaterialName = "hit_material";

        private Vector3 localScale;

        [SerializeField] private Color normalColor = Color.gray;
        private Color baseColor = Color.gray;

        private Coroutine currentColorCoroutine;

        protected override void UpdateRenderers()
        {
            base.UpdateRenderers();
            
            // Only renderers whose shared material name contains hit_material are tinted; entries
            // without a renderer or material are dropped.
            Renderers.RemoveAll(r => r == null || r.sharedMaterial == null || !r.sharedMaterial.name.Contains(MaterialName));
        }

        protected void Awake()
        {
            // Saved first so MainImageJump can return to it exactly.
            localScale = transform.localScale;
            NewPosition();

            base.Awake();

            SetNormalColor();
        }

        private void NewPosition()
        {
            var img = GetComponentsInChildren<SpriteRenderer>().Select(sr => sr.sprite).FirstOrDefault(s => s != null);

            if (!img)
                return;

            var pos = transform.position;
            pos *= img.pixelsPerUnit;
            // Converts to pixels, then adds half a pixel for odd sizes plus the pivot offset. E.g.
            // 100 pixels per unit, x 1.234, width 51 and pivot 0.5 give 123.4 + 0.5 + 25.5 =
            // 149.4; rounding moves it 0.4 pixels, so x becomes 1.23.
            pos += new Vector3(img.rect.size.x % 2 * 0.5f, img.rect.size.y % 2 * 0.5f);
            pos += new Vector3(img.rect.size.x * img.pivot.x, img.rect.size.y * img.pivot.y);

            var dlt = pos - new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
            dlt /= img.pixelsPerUnit;

            transform.position -= dlt;
        }

        internal void OnClickAnimation(EventInfo info)
        {
            // A passed check makes the image jump; a failed one plays the need-resources sound and
            // flashes red three times.
            if (info.isAllTrue)
            {
                JumpEffect();
            }
            else
            {
                CLevelController.Instance.Bubble.NeedResourcesSound();
                RednessTimes(3);
            }
        }

        public Color GetNormalColor()
        {
            return normalColor;
        }
        public void SetNormalColor()
        {
            baseColor = normalColor;
            SetTintColor(baseColor);
        }
        public void SetBaseColor(Color c)
        {
            baseColor = c;
            SetTintColor(baseColor);
        }
        /// <summary>
        /// A temporary color lasts until ResetTempColor or another tint; the base color persists.
        /// </summary>
        public void SetTempColor(Color c)
        {
            SetTintColor(c);
        }
        public void ResetTempColor()
        {
            SetTintColor(baseColor);
        }
        private void SetTintColor(Color c)
        {
            TintColor = c;
        }


        public void RednessTimes(int count)
        {
            // Not tracked as the color coroutine, so it can overlap a highlight.
            StartCoroutine(Redness(count));
        }

        public void Highlight(Color color)
        {
            StartColorCoroutine(HighlightRoutine(color));
        }

        public virtual void JumpEffect()
        {
            // Unity cannot start coroutines on an inactive object.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(MainImageJump());
            }
        }
        public void GenerateResourcesEffect()
        {
            StartCoroutine(GenerateResources());
        }
        private IEnumerator GenerateResources()
        {
            yield return HighlightRoutine(Color.white, 1);
            yield return MainImageJump();
        }


        private IEnumerator Redness(int count)
        {
            if (count <= 0)
                yield break;

            var t = -1f;

            while (t <= 1)
            {
                // Each flash takes 0.5 s as t runs from -1 to 1. The red share 0.3(1 - t²) peaks
                // at 0.3 midway, and the last par, at or below zero, leaves normalColor since
                // Color.Lerp clamps.
                t += Time.deltaTime * 4;
                float par = (1 - t * t) * 0.3f;
                Color c = Color.Lerp(normalColor, Color.red, par);

                SetTempColor(c);
                yield return null;
            }

            yield return Redness(count - 1);
        }
        private IEnumerator MainImageJump()
        {
            float A = -0.0272837037f;
            float timePassed = 0;
            float timeInterval = 0.5f;

            while (timePassed < timeInterval)
            {
                timePassed += Time.deltaTime;
                // Two full sine cycles over 0.5 s, shrinking first because A is negative; the
                // scale is reset exactly afterward.
                float f = 1 + A * Mathf.Sin(8 * Mathf.PI * timePassed);
                transform.localScale = localScale * f;

                yield return null;
            }

            transform.localScale = localScale;
        }

        internal virtual void NextState(EventInfo i)
        {

        }
        internal virtual void StateProgress(EventInfo i)
        {
        }

        private void StartColorCoroutine(IEnumerator routine)
        {
            // One color coroutine at a time: the old one stops even when the object is inactive,
            // but a new one starts only when active.
            if(currentColorCoroutine != null)
            {
                StopCoroutine(currentColorCoroutine);
            }
            if (!gameObject.activeInHierarchy)
                return;
            
            currentColorCoroutine = StartCoroutine(routine);
        }

        private IEnumerator HighlightRoutine(Color color, int times = 3)
        {
            Color normal_color = GetNormalColor();
            float halfHighlightTime = 0.25f;
            float revHalfHighlightTime2 = 1f / (halfHighlightTime * halfHighlightTime);
            for(int i = 0; i < times; i++)
            {
                float timePassed = -halfHighlightTime;
                while (timePassed <= halfHighlightTime)
                {
                    timePassed += Time.deltaTime;
                    // Each pulse lasts 0.5 s, with a color share of 0.4(1 - t²/0.0625) peaking at
                    // 0.4 midway; there are three pulses by default, then the tint returns to the
                    // base color.
                    float par = (1 - timePassed * timePassed * revHalfHighlightTime2) * 0.4f;
                    Color c = Color.Lerp(normal_color, color, par);
                    SetTempColor(c);
                    yield return null;
                }
            }
            ResetTempColor();
        }
    }
}
