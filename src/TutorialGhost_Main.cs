/*
 * Static helpers and shared values that the tutorial ghost scripts use to fade their sprites and
 * particles and to pace their loops.
 */
using DG.Tweening;
using MEC;
using UnityEngine;

public class TutorialGhost_Main
{
    /// <summary>
    /// Pause in seconds before each move sequence and after each loop.
    /// </summary>
    public static float waitTime = 0.75f;
    /// <summary>
    /// Alpha of about half opacity, set by every helper while the RGB of each target is kept.
    /// </summary>
    public static float spriteTransparency = 0.5019608f;

    public static void SetSpriteTransparency(GameObject obj)
    {
        SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, spriteTransparency);
    }

    public static void SetSpriteTransparency(GameObject[] objs)
    {
        for (int i = 0; i < objs.Length; i++)
        {
            SpriteRenderer sprite = objs[i].GetComponent<SpriteRenderer>();
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, spriteTransparency);
        }
    }

    public static void SetParticleTransparency(ParticleSystem particle)
    {
        ParticleSystem.MainModule main = particle.main;
        Color col = main.startColor.color;
        // Assigning a Color replaces the start colour with one constant colour, built from the RGB
        // read from startColor.color.
        main.startColor = new Color(col.r, col.g, col.b, spriteTransparency);
    }
}
