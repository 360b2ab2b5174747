/*
 * Layout element that reports the sibling Image's sizes to layout groups but caps the preferred
 * width and height at maximalWidth and maximalHeght; enable, disable, parent and animation changes
 * mark the layout for rebuild.
 */
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(Image))]
    [ExecuteInEditMode]
    public class UIAdvanceImageLayoutElement : UIBehaviour, ILayoutElement {
        [NonSerialized]
        private Image m_Image;
        [SerializeField]
        private float maximalWidth;
        [SerializeField]
        private float maximalHeght;
        [SerializeField]
        private int m_rowCount = 2;

        /// <summary>
        /// Looked up lazily because the field is not serialized.
        /// </summary>
        private Image image {
            get {
                if (m_Image == null) {
                    m_Image = GetComponent<Image>();
                }
                return m_Image;
            }
        }

        public int rowCount {
            get
            {
                return m_rowCount;
            }
            set {
                // Caps at 2: 5 becomes 2, 1 stays 1.
                m_rowCount = Math.Min(2, value);
            }            
        }

        protected UIAdvanceImageLayoutElement() {
        }

        /// <summary>
        /// Nothing to precompute; the size properties read the Image directly.
        /// </summary>
        public virtual void CalculateLayoutInputHorizontal() {
        }

        public virtual void CalculateLayoutInputVertical() {
        }

        public virtual float minWidth {
            get {
                // Minimum and flexible sizes pass through from the Image unchanged.
                return image.minWidth;
            }
        }

        public virtual float minHeight {
            get {
                return image.minHeight;
            }
        }

        public virtual float preferredWidth {
            get {
                // An Image preferring 400 with maximalWidth 250 gives 250; a maximalWidth left at
                // 0 gives 0.
                return Mathf.Min(image.preferredWidth, maximalWidth);
            }
        }

        public virtual float preferredHeight {
            get {
                return Mathf.Min(image.preferredHeight, maximalHeght);
            }
        }

        public virtual float flexibleWidth {
            get {
                return image.flexibleWidth;
            }
        }

        public virtual float flexibleHeight {
            get {
                return image.flexibleHeight;
            }
        }

        /// <summary>
        /// LayoutUtility uses the highest-priority layout element on an object, so 2 makes these
        /// values win over the Image's own.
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
