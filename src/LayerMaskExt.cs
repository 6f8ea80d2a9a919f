/*
 * Reports whether a mask already has the bit for the given layer set.
 */
using UnityEngine;
public static class LayerMaskExt
{
    public static bool ContainsLayer(this LayerMask layers, int layer)
    {
        // For example, mask 9 holds layers 0 and 3. Then 9 | 8 is 9, so layer 3 is contained.
        return layers == (layers | (1 << layer));
    }
}
