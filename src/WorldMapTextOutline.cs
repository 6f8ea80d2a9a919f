/*
 * Gives the required outline a horizontal-only offset of fontSize/8, e.g. 3 units for size 24, and
 * a fixed translucent dark red colour. OnGUI reapplies both on every GUI call, so changes show in
 * edit mode.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

[RequireComponent(typeof(BestFitOutline))]
[ExecuteAlways] //invokes OnGUI + OnEnable in edit mode!
public class WorldMapTextOutline : MonoBehaviour
{
    void OnEnable()
    {
        var text = GetComponent<UnityEngine.UI.Text>();
        if (!text)
        {
            return;
        }

        var textOutline = GetComponent<BestFitOutline>();
        float size = text.fontSize / 8f;
        textOutline.effectDistance = new Vector2(size, 0);
        textOutline.effectColor = new Color(0.37254903f, 0f, 0f, 0.3019608f);
    }

    void OnGUI()
    {

        //dirty hack to invoke onenable in editor when changing fortsize via the inspector
        OnEnable();

    }
}
