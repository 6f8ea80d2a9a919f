// Stand-in for UnityEngine.Gizmos (Unity engine): editor drawing, nothing is drawn.
namespace UnityEngine
{
    public partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
