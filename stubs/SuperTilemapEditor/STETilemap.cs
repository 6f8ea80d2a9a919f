// Stand-in for CreativeSpore.SuperTilemapEditor (Super Tilemap Editor): STETilemap keeps its settings; nothing is meshed or drawn.
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public enum e2DColliderType
    {
        EdgeCollider2D
    }

    public class STETilemap : MonoBehaviour
    {
        public bool IsVisible = true;
        public e2DColliderType Collider2DType;
        public bool IsTrigger;
        public Bounds MapBounds;

        public void Trim()
        {
        }

        public void UpdateMeshImmediate()
        {
        }
    }
}
