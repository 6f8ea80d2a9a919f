/*
 * Static helpers: a point on an arc between two positions, NPC talk and idle animation switching
 * driven by dialogue typing, sprite trail creation, point-in-box tests, time formatting and a
 * random page-turn sound.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class Utility : MonoBehaviour
{
    /// <summary>
    /// One flag shared by every caller of DoNPCTalk, so after one call switches to talking, later
    /// calls won't play the talk animation until typing stops.
    /// </summary>
    private static bool talking;

    public static Vector3 SampleParabola(Vector3 start, Vector3 end, float height, float t)
    {
        // Ends within 0.1 units in height are treated as level.
        if (Mathf.Abs(start.y - end.y) < 0.1f)
        {

            //start and end are roughly level, pretend they are - simpler solution with less steps
            Vector3 travelDirection = end - start;
            Vector3 result = start + t * travelDirection;
            // sin(tπ) is 0 at t 0 and t 1 and reaches height at t 0.5; at t 0.25 the lift is about
            // 0.71 of height.
            result.y += Mathf.Sin(t * Mathf.PI) * height;
            return result;
        }
        else
        {

            //start and end are not level, gets more complicated
            Vector3 travelDirection = end - start;
            // If start and end share x and z, this vector and the cross products below are zero,
            // and the result is a straight line.
            Vector3 levelDirection = end - new Vector3(start.x, end.y, start.z);
            // right is perpendicular to the vertical plane holding both ends, and up is
            // perpendicular to the travel direction within that plane.
            Vector3 right = Vector3.Cross(travelDirection, levelDirection);
            Vector3 up = Vector3.Cross(right, travelDirection);
            // Without this flip, up would point downward when the end is higher, so the arc would
            // bulge below the line.
            if (end.y > start.y) up = -up;
            return (start + (t * travelDirection) + (Mathf.Sin(t * Mathf.PI) * height * up.normalized));
        }
    }

    private static void PlayAnimation(Animator anim, bool playAtNormalizedTime, string animName)
    {
        if (playAtNormalizedTime)
            anim.PlayAtNormalizedTime(animName);
        else
            anim.Play(animName);
    }

    public static void DoNPCTalk(
        Animator anim,
        string idleAnimationName,
        string talkAnimationName,
        bool playAtNormalizedTime = true)
    {
        // The animation changes only when typing starts or stops, not on every call.
        if (DialogueManager.instance.textTypingPlaying && !talking)
        {
            PlayAnimation(anim, playAtNormalizedTime, talkAnimationName);
            talking = true;
        }
        else if (!DialogueManager.instance.textTypingPlaying && talking)
        {
            PlayAnimation(anim, playAtNormalizedTime, idleAnimationName);
            talking = false;
        }
    }

    public static SpriteTrail CreateSpriteTrail(Transform transform, SpriteRenderer spriteRenderer, float timeBetween = 0.04f, float lifetime = 0.3f)
    {
        // The trail is returned so the caller can keep hold of it.
        var spriteTrail = new SpriteTrail();
        spriteTrail.Play(transform, spriteRenderer, timeBetween, lifetime);

        return spriteTrail;
    }
    
    public static bool BoxColliderContainsPoint(BoxCollider2D collider, Vector3 point)
    {
        Vector2 center = collider.transform.position;
        // The box is the transform position plus offset, widened by the bounds extents (half
        // sizes).
        Vector2 bottomLeft = center + collider.offset - new Vector2(collider.bounds.extents.x, collider.bounds.extents.y);
        Vector2 topRight = center + collider.offset + new Vector2(collider.bounds.extents.x, collider.bounds.extents.y);

        // Strict comparisons, so a point on the edge counts as outside.
        return point.x > bottomLeft.x && point.y > bottomLeft.y && point.x < topRight.x && point.y < topRight.y;
        
    }

    public static bool BoxColliderContainsIntPoint(BoxCollider2D collider, Vector3 point)
    {
        // Each value is cast to int, which truncates toward zero (2.7 becomes 2, -2.7 becomes -2);
        // the point is compared without truncation.
        var center = new Vector2Int((int)collider.transform.position.x, (int)collider.transform.position.y);
        var offset = new Vector2Int((int)collider.offset.x, (int)collider.offset.y);
        var extents = new Vector2Int((int)collider.bounds.extents.x, (int)collider.bounds.extents.y);
        
        Vector2Int bottomLeft = center + offset - extents;
        Vector2Int topRight = center + offset + extents;

        return point.x > bottomLeft.x && point.y > bottomLeft.y && point.x < topRight.x && point.y < topRight.y;
    }
    
    public static string FormatFloatAsTimestamp(float value)
    {
        // For 125.678 this gives "2:05", and the hundredths below make it "2:05.68".
        var minutesAndSeconds = string.Format("{0}:{1:00}", (int)value / 60 , (int)value % 60);
        
        // get the . part and format it for two decimal places
        var hundredths = Mathf.Min(Mathf.RoundToInt((value - Mathf.Floor(value)) * 100), 99);
        var hundredthsString = hundredths.ToString();
        if (hundredths < 10) hundredthsString = "0" + hundredthsString;
        return minutesAndSeconds + "." + hundredthsString;
    }
    
    public static void PlayPageFlipSFX()
    {
        // Random.Range with int arguments excludes the upper bound, so the name ends in 1 to 4.
        AudioManager.instance.PlaySound(
            SoundEffects.UI, 
            "PageTurn" + UnityEngine.Random.Range(1, 5),
            false, 
            0.0f);
    }
}
