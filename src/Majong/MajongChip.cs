/*
 * Represents one tile of a layered matching board. It tracks which tiles block it on the same
 * layer and from above, reports whether it is free to pick, and plays its own selection, swap and
 * removal animations. Blocking links come from two sources: overlaps with higher-layer tiles found
 * in Start, and same-layer neighbours supplied by the controller through AddNearChip. Each link
 * also subscribes this tile to the neighbour's completion callback, so a completed neighbour
 * removes itself from this tile's lists. Clicks on free tiles go to the controller, which decides
 * selection, matching and shuffling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Majong
{
    public class MajongChip : MonoBehaviour
    {
        public SpriteRenderer ChipImage;
        public SpriteRenderer SelectionImage;

        private Vector3 defaultScale;

        /// <summary>
        /// Same-layer blockers on the left/right and top/bottom sides, plus higher-layer tiles that
        /// overlap this one. Entries are removed as those tiles are completed.
        /// </summary>
        private readonly List<MajongChip> horizontalNear = new List<MajongChip>();
        private readonly List<MajongChip> verticalNear = new List<MajongChip>();
        private readonly List<MajongChip> aboveNear = new List<MajongChip>();

        /// <summary>
        /// Roles of the colours: white for normal display, the same white with zero alpha for
        /// hiding, a red for the refused-click flash, and a dull tint for tiles off the current
        /// layer.
        /// </summary>
        private static Color enableColor = game.CommonIncludes.ConvertColor(255, 255, 255, 255);
        private static Color disableColor = game.CommonIncludes.ConvertColor(255, 255, 255, 0);
        private static Color dangerColor = game.CommonIncludes.ConvertColor(255, 75, 75, 255);
        private static Color darkColor = game.CommonIncludes.ConvertColor(170, 170, 130, 255);

        /// <summary>
        /// Callbacks of tiles that registered this one as a neighbour; each receives this tile when
        /// it is completed.
        /// </summary>
        private Action<MajongChip> notifications;

        /// <summary>
        /// A tile is free when nothing lies above it and at least one side is open in each
        /// direction. With both a left and a right neighbour present, horizontalNear holds 2 and
        /// the tile stays blocked until one of them is completed.
        /// </summary>
        public bool IsActive { get => aboveNear.Count == 0 && horizontalNear.Count <= 1 && verticalNear.Count <= 1; }
        public bool IsCompleted { get => isCompleted; }

        public MajongController Controller { get; set; }
        public int Layer { get; set; }

        public int Type { get; private set; }

        public Action<MajongChip> Notification
        {
            // The setter adds rather than replaces, so every tile that links to this one stays
            // subscribed.
            set { notifications += value; }
        }

        Collider2D Collider;
        Coroutine selectedCoroutine;
        bool isCompleted;
        Sprite curentSprite;

        void Start()
        {
            Collider = GetComponent<Collider2D>();
            // At most 10 overlapping colliders are collected.
            Collider2D[] results = new Collider2D[10];

            int count = Collider.OverlapCollider(new ContactFilter2D(), results);            

            for (int i = 0; i < count; i++)
            {
                MajongChip chip = results[i].GetComponent<MajongChip>();

                // Only tiles on a higher layer block this one. Layer is assigned in the
                // controller's Awake, which runs before this Start.
                if (chip.Layer > Layer)
                {
                    AddNearChip(chip, SIDE.ABOVE);
                }
            }

            ChipImage = GetComponent<SpriteRenderer>();
            // The type is the number left after stripping "chip_" from the sprite name, so chip_12
            // gives type 12. A name that is not numeric after stripping throws.
            Type = Convert.ToInt32(ChipImage.sprite.name.Replace("chip_", ""));
            curentSprite = ChipImage.sprite;
            defaultScale = transform.localScale;
        }

        public void AddNearChip(MajongChip chip, SIDE side)
        {
            switch (side)
            {
                case SIDE.TOP:
                case SIDE.BOTTOM:
                    verticalNear.Add(chip);
                    break;

                case SIDE.LEFT:
                case SIDE.RIGHT:
                    horizontalNear.Add(chip);
                    break;

                case SIDE.ABOVE:
                    aboveNear.Add(chip);
                    break;
            }

            // Registers the reverse link: when the neighbour completes, it calls NotificateMe on
            // this tile.
            chip.Notification = NotificateMe;
        }

        public void OnMouseUp()
        {
            // Clicks are ignored on completed tiles and while the controller is paused.
            if (isCompleted || Controller.Pause)
                return;

            // Blocked tiles never reach the controller; they only flash the selection overlay red.
            if (IsActive)
                Controller.ClickOnChip(this);
            else if (SelectionImage)
            {
                // Stopping the previous animation keeps two alpha animations from writing the
                // overlay colour at once.
                if (selectedCoroutine != null)
                {
                    StopCoroutine(selectedCoroutine);
                }
                selectedCoroutine = StartCoroutine(
                    game.CommonIncludes.UniversalPingPongLerp(0, 1, 0.2f, true,
                    (float a) => { SelectionImage.color = new Color(dangerColor.r, dangerColor.g, dangerColor.b, a); })
                );
            }
        }

        public void SetSelected(bool b)
        {
            if (SelectionImage)
            {
                // The overlay is hidden first, so deselecting leaves it transparent and selecting
                // fades it in from zero over 0.25 seconds.
                SelectionImage.color = disableColor;

                if (selectedCoroutine != null)
                {
                    StopCoroutine(selectedCoroutine);
                }
                if (b)
                {
                    selectedCoroutine = StartCoroutine(
                        game.CommonIncludes.UniversalTimeLerp(0, 1, 0.25f, (float a) => { SelectionImage.color = new Color(enableColor.r, enableColor.g, enableColor.b, a); })
                    );
                }
            }
        }

        public void SetCompleted()
        {
            // Neighbours are notified before anything else, so their IsActive already reflects
            // this removal when the controller checks for remaining pairs right after.
            notifications?.Invoke(this);
            StartCoroutine(CompleteAnim());
            // Disabling the collider stops the tile from being clicked while it flies away.
            GetComponent<Collider2D>().enabled = false;
            isCompleted = true;
        }

        IEnumerator CompleteAnim()
        {
            float flyTime = 1.5f;
            float currentFlyTimer = 0;

            Vector3 fromPos = transform.position;
            // Over the flight the tile moves 8 units down and 10 units along negative z.
            Vector3 toPos = transform.position - new Vector3(0, 8, 10);

            if (SelectionImage)
            {
                SelectionImage.gameObject.SetActive(false);
            }

            Quaternion fromRot = transform.rotation;
            // Integer Range, so the end angle is 200 to 299 degrees.
            Quaternion toRot = Quaternion.Euler(0, 0, UnityEngine.Random.Range(200, 300));

            // Fading starts after 70% of the flight. With 1.5 seconds it begins at 1.05 s and runs
            // for 0.45 s, so at 1.275 s the colour is halfway to transparent.
            float invisibleOffset = flyTime * 0.7f;

            while (currentFlyTimer < flyTime)
            {
                currentFlyTimer += Time.deltaTime;

                transform.rotation = Quaternion.Lerp(fromRot, toRot, currentFlyTimer / flyTime);
                transform.position = Vector3.Lerp(fromPos, toPos, currentFlyTimer / flyTime);
                if (currentFlyTimer >= invisibleOffset)
                {
                    ChipImage.color = Color.Lerp(enableColor, disableColor, (currentFlyTimer - invisibleOffset) / (flyTime - invisibleOffset));
                }

                yield return new WaitForEndOfFrame();
            }
            // The object is hidden only after the flight. Completed tiles stay in the controller's
            // lists, marked by isCompleted.
            gameObject.SetActive(false);
        }

        void NotificateMe(MajongChip sender)
        {
            // The lists are checked in order and the search stops at the first removal, so a
            // sender leaves only one list per call.
            bool b = horizontalNear.Remove(sender);

            if (!b)
            {
                b = verticalNear.Remove(sender);
            }

            if (!b)
            {
                aboveNear.Remove(sender);
            }
        }

        public void UpdateLayerColor(int currentLayer)
        {
            // Completed tiles are skipped so the fade of the flight animation is not overwritten.
            if (!isCompleted)
                ChipImage.color = currentLayer == Layer ? enableColor : darkColor;
        }

        public void ChangeTypeS (Sprite new_sprite )
        {
            // The type changes at once while the visible sprite changes later, so matching and the
            // next swap already see the new type.
            Type = Convert.ToInt32(new_sprite.name.Replace("chip_", ""));

            float time = UnityEngine.Random.Range(0.15f, 0.35f);

            // Stops every coroutine on this tile, including a running selection fade or an earlier
            // swap.
            StopAllCoroutines();

            curentSprite = new_sprite;

            // The sprite is replaced after half of the random duration, while the scale animates
            // from the default x scale toward 0 and back. The x value is used for both axes.
            StartCoroutine(game.CommonIncludes.DoAfterSeconds(time / 2, () =>
            {
                ChipImage.sprite = new_sprite;
            }));
                StartCoroutine(game.CommonIncludes.UniversalPingPongLerp(defaultScale.x, 0, time, true, (float s) =>
                {
                    transform.localScale = new Vector3(s, s, 1);
                }));
            
        }
        public Sprite GetTypeS()
        {
            // Returns the sprite recorded in ChangeTypeS rather than the one currently shown, so
            // back-to-back swaps read the pending sprite.
            return curentSprite;
        }
    }
}
