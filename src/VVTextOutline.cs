/*
 * Sizes the required outline from the text's font size, offsetting it right and down by
 * fontSize/16, e.g. 0.75 units each way for size 12. OnGUI reapplies this on every GUI call, so
 * changes show in edit mode.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;

[RequireComponent(typeof(BestFitOutline))]
[ExecuteAlways] //invokes OnGUI + OnEnable in edit mode!
public class VVTextOutline : MonoBehaviour
{
    void OnEnable()
    {
        var text = GetComponent<UnityEngine.UI.Text>();
        if (!text)
        {
            return;
        }

        var textOutline = GetComponent<BestFitOutline>();
        float size = text.fontSize * 0.0625f;
        textOutline.effectDistance = new Vector2(size, -size);
    }

    void OnGUI()
    {

        //dirty hack to invoke onenable in editor when changing fortsize via the inspector
        OnEnable();

    }
}
