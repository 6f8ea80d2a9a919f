/*
 * While this object is selected in the editor, trims the tilemap on the child named GroundObjects,
 * rebuilds its mesh so the bounds are current, and draws a red wire box around those bounds.
 */
using UnityEngine;

using CreativeSpore.SuperTilemapEditor;

public class SectionHighlight : MonoBehaviour {
    void OnDrawGizmosSelected() {
        Transform groundObjects = transform.Find("GroundObjects");

        if (groundObjects) {
            STETilemap st = groundObjects.GetComponent<STETilemap>();

            st.Trim();
            st.UpdateMeshImmediate();

            Vector2 offset = st.MapBounds.center;
            Vector2 size = st.MapBounds.size;

            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(offset, size);
        }
    }
}
