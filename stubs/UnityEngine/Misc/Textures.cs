// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, FilterMode, Font and Graphics (Unity engine):
// textures without pixels that keep their settings; Blit draws nothing.
namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public partial class Texture : Object
    {
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed partial class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
        }
    }

    public partial class RenderTexture : Texture
    {
    }

    public sealed partial class Font : Object
    {
        public Material material { get; set; }
    }

    public partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }
}
