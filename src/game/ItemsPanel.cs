/*
 * Base for UI panels that show item images with one shared tooltip. A subclass registers named
 * groups with AddGroup and then calls PanelAwake, which fills each group's list with the Images
 * under the child of that name, hides the "Tip" child, and takes the first group as the list that
 * pointer events are matched against. Image events become an index into that list and are passed
 * to virtual hooks, and PanelOnEnable runs from Start and on every later enable.
 */
using UnityEngine.SceneManagement;
using game;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace game
{
    public abstract class ItemsPanel : MonoBehaviour
    {
        public float itemSize;

        /// <summary>
        /// Pending registrations only; PanelAwake empties it, so AddGroup must come before
        /// PanelAwake.
        /// </summary>
        private List<KeyValuePair<string, List<Image>>> GroupsAndNames = new List<KeyValuePair<string, List<Image>>>();
        protected List<Image> Items;
        protected List<Text> TipTexts = new List<Text>();
        protected GameObject Tip;
        protected bool isFirstEnable = true;

        protected void AddGroup(string name, List<Image> group)
        {
            GroupsAndNames.Add(new KeyValuePair<string, List<Image>>(name, group));
        }

        protected void PanelAwake()
        {
            foreach (var item in GroupsAndNames)
            {
                var childs = transform.Find(item.Key);
                if (childs != null)
                {
                    // Only active Images are collected, including one on the group child itself.
                    item.Value.AddRange(childs.GetComponentsInChildren<Image>());
                }
            }
            var tip = transform.Find("Tip");
            Tip = tip.gameObject;
            TipTexts.AddRange(tip.GetComponentsInChildren<Text>());
            // Hides the tip and runs the subclass exit hook once at startup.
            OnMouseExit();
            if (GroupsAndNames.Count>0)
            {
                // Only the first registered group receives pointer events; other groups stay
                // filled in the caller's own lists.
                Items = GroupsAndNames[0].Value;
            }
            GroupsAndNames.Clear();
        }

        private void OnEnable()
        {
            // On first activation OnEnable runs before Start; skipping it lets the first
            // PanelOnEnable come from Start, after every Awake.
            if (isFirstEnable)
                return;
            PanelOnEnable();
        }

        private void Start()
        {
            isFirstEnable = false;
            PanelOnEnable();
        }

        public void OnMouseExitImage()
        {
            // OnMouseExit runs the subclass's exit hook as well.
            OnMouseExit();
        }

        public void OnMouseDownImage(Image curent)
        {
            int index = getIndexByImage(curent);
            if (index < 0)
                return;
            PanelOnMouseDown(index);
        }

        /// <summary>
        /// Starts at 0, so a first hover over index 0 does not fire an exit first.
        /// </summary>
        private int lastIndex;
        public void OnMouseOverImage(Image curent)
        {
            int index = getIndexByImage(curent);
            if (index < 0)
                return;
            if (lastIndex != index)
            {
                // Moving straight to another item fires the exit hook for the old one before the
                // new hover.
                OnMouseExit();
            }
            ShowTip(curent.transform.position);
            PanelOnMouseOver(index);
            lastIndex = index;
        }

        private int getIndexByImage(Image image)
        {
            for (int i = 0; i < Items.Count; i++)
            {
                if (Items[i] == image)
                    return i;
            }
            // Images not in Items give -1, which makes the pointer handlers ignore them.
            return -1;
        }

        internal virtual void ShowTip(Vector3 position)
        {
            if (Tip == null)
                return;
            Tip.transform.position = position;
            Tip.gameObject.SetActive(true);
        }

        internal virtual void OnMouseExit()
        {
            Tip.gameObject.SetActive(false);
            PanelOnMouseExit();
        }

        internal virtual void PanelOnEnable()
        {
        }

        internal virtual void PanelOnMouseOver(int index)
        {
        }

        internal virtual void PanelOnMouseDown(int index)
        {
        }

        internal virtual void PanelOnMouseExit()
        {
        }

    }
}
