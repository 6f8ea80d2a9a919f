// Stand-in for UnityEngine.UI.Extensions.BestFitOutline (Unity UI Extensions): keeps its outline settings; nothing is drawn.
namespace UnityEngine.UI.Extensions
{
    public partial class BestFitOutline : MonoBehaviour
    {
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
    }
}
