/*
 * Layout element for a sibling Text that reports fixed minimum sizes from minimalWidth and
 * minimalHeght and preferred sizes that never drop below them, optionally narrowing width by the
 * row count; layout changes mark the layout for rebuild.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Text))]
    [ExecuteInEditMode]
    public class UIAdvanceTextLayoutElement : UIBehaviour, ILayoutElement {
        [NonSerialized]
        private Text m_Text;
        [SerializeField]
        private float minimalWidth;
        [SerializeField]
        private float minimalHeght;
        [SerializeField]
        private int m_rowCount = 2;

        /// <summary>
        /// Looked up lazily because the field is not serialized.
        /// </summary>
        private Text text {
            get {
                if (m_Text == null) {
                    m_Text = GetComponent<Text>();
                }
                return m_Text;
            }
        }

        public int RowCount
        {
            get
            {
                return m_rowCount;
            }
            set
            {
                // Caps at 2, so through the setter the width divisor stays 1; only a serialized
                // value above 2 bypasses this, e.g. 3 halves the width.
                m_rowCount = Math.Min(2, value);
            }
        }

        protected UIAdvanceTextLayoutElement() {
        }

        public virtual void CalculateLayoutInputHorizontal() {
        }

        public virtual void CalculateLayoutInputVertical() {
        }

        /// <summary>
        /// Minimum sizes come from the serialized fields, not from the Text.
        /// </summary>
        public virtual float minWidth {
            get {
                return minimalWidth;
            }
        }

        public virtual float minHeight {
            get {
                return minimalHeght;
            }
        }

        public virtual float preferredWidth {
            get {
                // With RowCount 2 or 1 the divisor is 1. Text 300 wide with minimalWidth 120 gives
                // 300, and text 80 wide gives 120.
                return Mathf.Max(text.preferredWidth/Mathf.Max(1, RowCount-1), minimalWidth);
            }
        }

        public virtual float preferredHeight {
            get {
                // Text 40 tall with minimalHeght 60 gives 60.
                return Mathf.Max(text.preferredHeight, minimalHeght);
            }
        }

        public virtual float flexibleWidth {
            get {
                // Flexible sizes pass through from the Text.
                return text.flexibleWidth;
            }
        }

        public virtual float flexibleHeight {
            get {
                return text.flexibleHeight;
            }
        }

        /// <summary>
        /// LayoutUtility uses the highest-priority layout element on an object, so 2 makes these
        /// values win over the Text's own.
        /// </summary>
        public virtual int layoutPriority {
            get {
                return 2;
            }
        }

        protected override void OnEnable() {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnTransformParentChanged() {
            SetDirty();
        }

        protected override void OnDisable() {
            SetDirty();
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties() {
            SetDirty();
        }

        protected override void OnBeforeTransformParentChanged() {
            SetDirty();
        }

        protected void SetDirty() {
            // Inactive or disabled components request no rebuild.
            if (!IsActive()) {
                return;
            }

            LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
        }
    }
}
