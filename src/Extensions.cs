/*
 * Provides static helpers for vectors, ground snapping, animators, arrays, text and rounding. The
 * three PositionOnGround overloads cast a ray down from a corner of a box collider and shift the
 * object by the hit distance minus the collider height. The 2D overloads share GetGroundPosition,
 * which can check the Platforms layer before Ground. The text helpers wrap long strings and drop
 * leading lines, and the TryGet helpers return a default past the end of an array.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// Converts Vector3 to Vector2.
    /// </summary>
    public static Vector2 ToVector2(this Vector3 pos)
    {
        return new Vector2(pos.x, pos.y);
    }

    /// <summary>
    /// Converts Vector2 to Vector3.
    /// </summary>
    public static Vector3 ToVector3(this Vector2 pos, float z = 0)
    {
        return new Vector3(pos.x, pos.y, z);
    }


    /// <summary>
    /// Adds Vector2 to Vector3.
    /// </summary>
    public static Vector3 AddVector2(this Vector3 pos, Vector2 vector2)
    {
        return new Vector3(pos.x + vector2.x, pos.y + vector2.y, pos.z);
    }

    /// <summary>
    /// Adds Vector3 to Vector2.
    /// </summary>
    public static Vector2 AddVector3(this Vector2 pos, Vector3 vector3)
    {
        return new Vector2(pos.x + vector3.x, pos.y + vector3.y);
    }

    #region Positions

    /// <summary>
    /// Gets ground position for Rigidbody2D.
    /// </summary>
    static Vector2 GetGroundPosition(Vector2 startPosition, BoxCollider2D collider, int dir = 1, bool raycastFromBottom = false, bool checkPlatforms = false, float rayLen = -1)
    {
        // The ray starts from the collider bounds, but the returned value is startPosition plus an
        // offset, so the two only need to move together.
        Vector2 rayOrigin;
        Vector2 newPos = startPosition;

        // -1 stands for an unlimited ray. The Transform overload never passes a length, so it
        // always casts without a limit.
        if (rayLen == -1)
            rayLen = Mathf.Infinity;

        // raycast position
        if (!raycastFromBottom)
        {
            // Top corner of the box, on the right side for dir 1 and the left for dir -1.
            rayOrigin = collider.bounds.center + (Vector3)collider.transform.up * collider.bounds.extents.y + collider.transform.right * collider.bounds.extents.x * dir;
        }
        else
        {
            rayOrigin = collider.bounds.center - Vector3.up * collider.bounds.extents.y + collider.transform.right * collider.bounds.extents.x * dir;
        }

        // cast for platforms if applicable
        bool onPlatform = false;
        if (checkPlatforms)
        {
            int layerMask = LayerMask.GetMask("Platforms");
            RaycastHit2D platformRay = Physics2D.Raycast(rayOrigin, -collider.transform.up, rayLen, layerMask);

            if (platformRay)
            {
                // Moves down by the hit distance less the collider height. With a top-origin ray,
                // height 2 and a hit at 5, the object drops 3 and its bottom meets the hit point.
                newPos -= (Vector2)collider.transform.up * platformRay.distance - (Vector2)collider.transform.up * collider.bounds.size.y;
            }

            // A platform hit skips the ground cast below, so platforms take priority.
            onPlatform = platformRay;
        }

        // raycast for ground
        if ((checkPlatforms && !onPlatform) || !checkPlatforms)
        {
            int layerMask = LayerMask.GetMask("Ground");
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, -collider.transform.up, rayLen, layerMask);

            if (hit)
            {
                newPos -= (Vector2)collider.transform.up * hit.distance - (Vector2)collider.transform.up * collider.bounds.size.y;
            }
        }

        return newPos;
    }

    /// <summary>
    /// Positions rigidbody on the ground.
    /// </summary>
    public static Rigidbody2D PositionOnGround(this Rigidbody2D rb, BoxCollider2D collider, int dir = 1, bool raycastFromBottom = false, bool checkPlatforms = false, float rayLen = -1)
    {
        rb.position = GetGroundPosition(rb.position, collider, dir, raycastFromBottom, checkPlatforms, rayLen);
        return rb;
    }

    /// <summary>
    /// Positions transform 2D on the ground.
    /// </summary>
    public static Transform PositionOnGround(this Transform transform, BoxCollider2D collider, int dir = 1, bool raycastFromBottom = false, bool checkPlatforms = false)
    {
        transform.position = GetGroundPosition(transform.position, collider, dir, raycastFromBottom, checkPlatforms);
        return transform;
    }

    /// <summary>
    /// Positions transform 3D on the ground.
    /// </summary>
    public static Transform PositionOnGround3D(this Transform transform, BoxCollider collider, bool raycastFromBottom = false, bool checkPlatforms = false)
    {
        Vector3 rayOrigin;

        // raycast position
        if (!raycastFromBottom)
        {
            // The 3D version uses world axes and always casts from the right side.
            rayOrigin = collider.bounds.center + Vector3.up * collider.bounds.extents.y + Vector3.right * collider.bounds.extents.x;
        }
        else
        {
            rayOrigin = collider.bounds.center - Vector3.up * collider.bounds.extents.y + Vector3.right * collider.bounds.extents.x;
        }

        int layerMask = LayerMask.GetMask("Ground");
        RaycastHit hit;

        if (Physics.Raycast(rayOrigin, Vector3.down, out hit, Mathf.Infinity, layerMask))
        {
            transform.position -= Vector3.up * hit.distance - Vector3.up * collider.bounds.size.y;
        }

        return transform;
    }
    #endregion


    #region Animations
    /// <summary>
    /// Plays animation at specified normalized time. If -1 is passed, it will get the current normalized time.
    /// </summary>
    public static Animator PlayAtNormalizedTime(this Animator anim, string newAnimation, float normalizedTime = -1)
    {
        // Any negative value reads progress from layer 0's current state, so the new animation
        // continues at the same point.
        if (normalizedTime < 0)
            normalizedTime = anim.GetCurrentAnimatorStateInfo(0).normalizedTime;

        anim.Play(newAnimation, 0, normalizedTime);
        return anim;
    }
    #endregion

    public static bool InRangeOf(this Vector3 a, Vector3 b, float range)
    {
        // Comparing squared lengths avoids a square root. The test is strict, so a distance
        // exactly equal to range is out.
        return (a - b).sqrMagnitude < range * range;
    }

    public static bool InRangeOf(this Vector2 a, Vector2 b, float range)
    {
        return (a - b).sqrMagnitude < range * range;
    }

    public static float GetHighestPoint(this PolygonCollider2D polygonCollider)
    {
        // Needs at least one point. Points are local, and only the transform's y position is
        // added, with no scale or rotation.
        float highestY = polygonCollider.points[0].y + polygonCollider.transform.position.y;

        for (int i = 0; i < polygonCollider.points.Length; i++)
        {
            float y = polygonCollider.points[i].y + polygonCollider.transform.position.y;

            if (y > highestY)
                highestY = y;
        }

        return highestY;
    }

    public static float GetCurrentClipTime(this Animator anim)
    {
        AnimatorStateInfo info = anim.GetCurrentAnimatorStateInfo(0);
        // normalizedTime keeps growing on looping clips, so a 1 second clip at 2.5 gives 2.5
        // seconds.
        return info.length * info.normalizedTime;
    }

    public static bool Contains<T, U>(this Dictionary<T, U> dic, T key)
    {
        U garbage;
        return dic.TryGetValue(key, out garbage);
    }

    public static Vector2Int RoundToInt(this Vector2 vector2)
    {
        // Mathf.RoundToInt sends halves to the even integer, so 2.5 becomes 2.
        return new Vector2Int
        (
            Mathf.RoundToInt(vector2.x),
            Mathf.RoundToInt(vector2.y)
        );
    }

    public static int TryGetInt(this int[] intArray, int index, int defaultValue = 0)
    {
        // Any index at or past the length returns defaultValue instead of throwing.
        if (intArray.Length > index)
        {
            return intArray[index];
        }
        else
        {
            return defaultValue;
        }
    }

    public static bool TryGetBool(this bool[] boolArray, int index, bool defaultValue = false)
    {
        if (boolArray.Length > index)
        {
            return boolArray[index];
        }
        else
        {
            return defaultValue;
        }
    }

    public static float TryGetFloat(this float[] floatArray, int index, float defaultValue = 0)
    {
        if (floatArray.Length > index)
        {
            return floatArray[index];
        }
        else
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Applies new lines to text based on the lineLength.
    /// </summary>
    public static string SpliceText(this string inputText, int lineLength)
    {
        // Strings shorter than lineLength come back unchanged, with no trailing space added.
        if (inputText.Length < lineLength)
        {
            return inputText;
        }

        string[] words = inputText.Split(' ');
        int currentLineLength = 0;
        string splicedText = "";

        for (int i = 0; i < words.Length; i++)
        {
            splicedText += words[i] + " ";
            // Spaces are not counted, and the break goes after the word that pushes the count past
            // lineLength. For example, "aaa bbb ccc" with 5 becomes "aaa bbb \nccc ".
            currentLineLength += words[i].Length;

            if (currentLineLength > lineLength)
            {
                splicedText += "\n";
                currentLineLength = 0;
            }
        }

        return splicedText;
    }
    public static void LevelBuilderCheckForFlatheads(this Transform transform)
    {
        // Casts one unit down on the Platforms layer. The transform is parented only when it hits
        // a One-way-Platform whose parents include a FlatheadBopperAI, so it then moves with that
        // platform.
        RaycastHit2D raycast = Physics2D.Raycast(transform.position, Vector2.down, 1, LayerMask.GetMask("Platforms"));

        if (raycast)
        {
            if (raycast.transform.CompareTag("One-way-Platform"))
            {
                if (raycast.transform.GetComponentInParent<FlatheadBopperAI>())
                {
                    transform.SetParent(raycast.transform);
                }
            }
        }
    }

    /// <summary>
    /// Rounds float to nearest (i.e. if you input float 4.3f with nearest as 0.5f returns 4.5f). 
    /// </summary>
    public static float RoundToNearest(this float value, float nearest)
    {
        // For example, 4.7 to the nearest 2 gives 4.7 / 2 = 2.35, which rounds to 2, giving 4.
        return Mathf.RoundToInt(value / nearest) * nearest;
    }

    public static float FloorToNearest(this float value, int nearest)
    {
        // Floors toward negative infinity: 7.9 to the nearest 5 gives 5, and -1 gives -5.
        return Mathf.FloorToInt(value / nearest) * nearest;
    }

    /// <summary>
    /// Clamps vector's magnitude between max and min.
    /// </summary>
    public static Vector2 ClampMagnitude(this Vector2 v, float max, float min)
    {
        double sm = v.sqrMagnitude;
        // Squares are taken in double to keep large limits from overflowing float. A zero vector
        // normalizes to zero, so min cannot lift it.
        if (sm > (double)max * (double)max) return v.normalized * max;
        else if (sm < (double)min * (double)min) return v.normalized * min;
        return v;
    }

    /// <summary>
    /// Removes the first X number of lines.
    /// </summary>
    public static string RemoveFirstLines(this string text, int linesCount)
    {
        // Splits on any line ending and rejoins with the platform newline. Asking for more lines
        // than exist yields an empty string.
        var lines = System.Text.RegularExpressions.Regex.Split(text, "\r\n|\r|\n").Skip(linesCount);
        return string.Join(System.Environment.NewLine, lines.ToArray());
    }
}
