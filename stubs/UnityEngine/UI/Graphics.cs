// Stand-in for UnityEngine.UI's graphics (Unity UI): Graphic, Image, Text and GridLayoutGroup keep their values; nothing is drawn or laid out.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract partial class Graphic : UIBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private Material m_Material;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>The material set on this graphic, else the UI's one shared default material, as in Unity.</summary>
        public Material material
        {
            get { return m_Material != null ? m_Material : UIDefaults.DefaultMaterial; }
            set { m_Material = value; }
        }
    }

    public partial class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>Clamped to [0, 1] as in Unity.</summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }

    public partial class Text : Graphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private int m_FontSize = 14;

        /// <summary>Null is kept as "", as in Unity.</summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }
    }

    public partial class GridLayoutGroup : UIBehaviour
    {
    }

    /// <summary>The UI's shared default material, made when first asked for and dropped on Host.Resetting.</summary>
    internal static partial class UIDefaults
    {
        private static Material defaultMaterial;

        static UIDefaults()
        {
            Host.Resetting += () => defaultMaterial = null;
        }

        public static Material DefaultMaterial
        {
            get
            {
                if (defaultMaterial == null)
                {
                    defaultMaterial = new Material(Shader.Find("UI/Default"));
                }
                return defaultMaterial;
            }
        }
    }
}
