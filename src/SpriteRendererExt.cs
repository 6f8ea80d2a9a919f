using UnityEngine;

public static class SpriteRendererExt
{
    /// <param name="iteration">A function called for each child, must return a bool determining whether to keep iterating.</param>
    public static void ForEachChild(this SpriteRenderer sprite, System.Func<SpriteRenderer, bool> iteration)
    {
        int childCount = sprite.transform.childCount;

        for (int i = 0; i < childCount; i++)
        {
            var child = sprite.transform.GetChild(i).GetComponent<SpriteRenderer>();
            if (child == null)
                continue;
            if (!iteration(child))
                break;
        }
    }

    /// <summary>
    /// Fill the variables with the minimum and maximum bounds for each axis without allocating a Bounds object.
    /// </summary>
    public static void GetActiveBounds(this SpriteRenderer sprite, ref float minX, ref float minY, ref float maxX, ref float maxY, bool includeChildren = false, System.Func<SpriteRenderer, bool> shouldIgnoreSprite = null)
    {
        // recursively extract bounds only from the SpriteRenderer's that accepts it
        if (shouldIgnoreSprite is null || !shouldIgnoreSprite(sprite))
        {
            if (sprite.bounds.min.x < minX)
                minX = sprite.bounds.min.x;
            if (sprite.bounds.min.y < minY)
                minY = sprite.bounds.min.y;
            if (sprite.bounds.max.x > maxX)
                maxX = sprite.bounds.max.x;
            if (sprite.bounds.max.y > maxY)
                maxY = sprite.bounds.max.y;
        }

        if (!includeChildren)
            return;

        int childCount = sprite.transform.childCount;

        for (int i = 0; i < childCount; i++)
        {
            var child = sprite.transform.GetChild(i).GetComponent<SpriteRenderer>();
            if (child == null)
                continue;
            child.GetActiveBounds(ref minX, ref minY, ref maxX, ref maxY, includeChildren, shouldIgnoreSprite);
        }
    }
}
