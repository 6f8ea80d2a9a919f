/*
 * Computes the Euclidean distance between two points given as separate coordinates.
 */
using UnityEngine;

public static class MathfExt
{
    public static float Distance(float x1, float y1, float x2, float y2)
    {
        float xDif = x2 - x1;
        float yDif = y2 - y1;
        return Mathf.Sqrt(xDif * xDif + yDif * yDif);
    }
}
