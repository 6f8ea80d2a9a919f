// Stand-in for RectTransform's UI members (Unity UI): anchors, anchoredPosition, sizeDelta and rect, worked out from localPosition and the parent's rect as Unity does (pivot at the centre); no layout is run.
namespace UnityEngine
{
    public partial class RectTransform
    {
        private const float PivotX = 0.5f;
        private const float PivotY = 0.5f;

        [SerializeField]
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);

        /// <summary>Setting it keeps anchoredPosition, so localPosition follows, as in Unity.</summary>
        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set
            {
                Vector2 kept = anchoredPosition;
                m_AnchorMin = value;
                anchoredPosition = kept;
            }
        }

        /// <summary>Setting it keeps anchoredPosition, so localPosition follows, as in Unity.</summary>
        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set
            {
                Vector2 kept = anchoredPosition;
                m_AnchorMax = value;
                anchoredPosition = kept;
            }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        /// <summary>The pivot's place relative to the anchors' reference point in the parent's rect; z of localPosition is kept.</summary>
        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference();
                return new Vector2(localPosition.x - reference.x, localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference();
                localPosition = new Vector3(reference.x + value.x, reference.y + value.y, localPosition.z);
            }
        }

        /// <summary>The rectangle in local space: sizeDelta plus the parent's size times the anchors' spread, centred on the pivot.</summary>
        public Rect rect
        {
            get
            {
                Rect parentRect = ParentRect();
                float width = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * parentRect.width;
                float height = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * parentRect.height;
                return new Rect(-PivotX * width, -PivotY * height, width, height);
            }
        }

        private Rect ParentRect()
        {
            RectTransform parentRect = parent as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * PivotX;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * PivotY;
            return new Vector2(parentRect.x + parentRect.width * ax, parentRect.y + parentRect.height * ay);
        }
    }
}
