// Stand-in for UnityEngine.Renderer, SpriteRenderer, SpriteMask, SpriteMaskInteraction, SortingLayer, Sprite,
// Material and Shader (Unity engine): nothing is drawn; renderers and materials keep what is set on them.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material sharedMat;

        public bool enabled { get; set; } = true;

        public int sortingOrder { get; set; }

        public int sortingLayerID { get; set; }

        public string sortingLayerName
        {
            get { return SortingLayer.IDToName(sortingLayerID); }
            set { sortingLayerID = SortingLayer.NameToID(value); }
        }

        public Material sharedMaterial
        {
            get { return sharedMat; }
            set { sharedMat = value; }
        }

        // As Unity's: a read makes this renderer its own copy of a material it does not own yet.
        public Material material
        {
            get
            {
                if (sharedMat != null && sharedMat.owner != this)
                {
                    sharedMat = new Material(sharedMat) { owner = this, name = sharedMat.name + " (Instance)" };
                }
                return sharedMat;
            }
            set
            {
                sharedMat = value;
                if (value != null) value.owner = this;
            }
        }

        // World bounds: the local bounds through the transform.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds();
                Vector3 min = local.min, max = local.max;
                Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
                Vector3 hi = new Vector3(float.MinValue, float.MinValue, float.MinValue);
                for (int i = 0; i < 8; i++)
                {
                    var corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                    Vector3 p = transform.TransformPoint(corner);
                    lo = new Vector3(System.Math.Min(lo.x, p.x), System.Math.Min(lo.y, p.y), System.Math.Min(lo.z, p.z));
                    hi = new Vector3(System.Math.Max(hi.x, p.x), System.Math.Max(hi.y, p.y), System.Math.Max(hi.z, p.z));
                }
                return new Bounds((lo + hi) * 0.5f, hi - lo);
            }
        }

        internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.zero); }
    }

    public enum SpriteMaskInteraction
    {
        None = 0,
        VisibleInsideMask = 1,
        VisibleOutsideMask = 2
    }

    public sealed partial class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;

        public bool flipX { get; set; }

        public bool flipY { get; set; }

        public SpriteMaskInteraction maskInteraction { get; set; }

        Vector2? drawSize;

        // The drawn size: the sprite's size until set (as for a sliced or tiled sprite).
        public Vector2 size
        {
            get
            {
                if (drawSize.HasValue) return drawSize.Value;
                if (sprite == null) return Vector2.zero;
                Vector3 s = sprite.bounds.size;
                return new Vector2(s.x, s.y);
            }
            set { drawSize = value; }
        }

        internal override Bounds LocalBounds()
        {
            if (sprite == null) return base.LocalBounds();
            if (!drawSize.HasValue) return sprite.bounds;
            Vector2 pivot = sprite.NormalizedPivot;
            Vector2 s = drawSize.Value;
            return new Bounds(new Vector3((0.5f - pivot.x) * s.x, (0.5f - pivot.y) * s.y, 0f), new Vector3(s.x, s.y, 0f));
        }
    }

    public partial class SpriteMask : Renderer
    {
        public Sprite sprite { get; set; }

        internal override Bounds LocalBounds()
        {
            return sprite != null ? sprite.bounds : base.LocalBounds();
        }
    }

    // The project's sorting layers: "Default" is 0, other names get ids as they are first named.
    public partial struct SortingLayer
    {
        static readonly List<string> names = new List<string> { "Default" };

        public static int NameToID(string name)
        {
            int id = names.IndexOf(name);
            if (id >= 0) return id;
            names.Add(name);
            return names.Count - 1;
        }

        internal static string IDToName(int id)
        {
            return id >= 0 && id < names.Count ? names[id] : "";
        }
    }

    public sealed partial class Sprite : Object
    {
        Texture2D spriteTexture;
        Rect spriteRect;
        Vector2 spritePivot;
        float unitPixels;

        // A sprite of the texture's rect; pivot is normalized (0..1) as Unity's.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { spriteTexture = texture, spriteRect = rect, spritePivot = pivot, unitPixels = pixelsPerUnit, name = texture != null ? texture.name : "" };
        }

        internal Vector2 NormalizedPivot { get { return spritePivot; } }

        public Bounds bounds
        {
            get
            {
                float ppu = unitPixels > 0f ? unitPixels : 100f;
                var size = new Vector3(spriteRect.width / ppu, spriteRect.height / ppu, 0f);
                var center = new Vector3((0.5f - spritePivot.x) * size.x, (0.5f - spritePivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }
    }

    public partial class Material : Object
    {
        // Copied on every write, so a copy made by Instantiate (a shallow clone) never shares a change.
        Dictionary<string, object> properties = new Dictionary<string, object>();

        // The renderer that made this copy for itself through Renderer.material, or was given it.
        internal Renderer owner;

        public Material(Shader shader)
        {
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            name = source.name;
            properties = source.properties;
        }

        public Texture mainTexture
        {
            get { return Get<Texture>("_MainTex", null); }
            set { SetTexture("_MainTex", value); }
        }

        void Set(string name, object value)
        {
            properties = new Dictionary<string, object>(properties) { [name] = value };
        }

        T Get<T>(string name, T fallback)
        {
            return properties.TryGetValue(name, out object v) && v is T t ? t : fallback;
        }

        public void SetFloat(string name, float value) { Set(name, value); }

        public float GetFloat(string name) { return Get(name, 0f); }

        public void SetColor(string name, Color value) { Set(name, value); }

        public Color GetColor(string name) { return Get(name, new Color(0f, 0f, 0f, 0f)); }

        public void SetTexture(string name, Texture value) { Set(name, value); }
    }

    public sealed partial class Shader : Object
    {
        /// <summary>
        /// This always returns a new Shader with the given name; Unity's Find returns null when no
        /// shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }
}
