/*
 * Holds a plain copy of a SpriteRenderer's sprite, material, flip flags and tint, so the values
 * can be kept and passed around without a live renderer.
 */
using UnityEngine;

public class VirtualSpriteRenderer
{
    public Sprite sprite;
    public Material material;
    public bool flipX;
    public bool flipY;
    public Color color = Color.white;

    public VirtualSpriteRenderer(SpriteRenderer spriteRenderer)
    {
        Set(spriteRenderer);
    }

    public VirtualSpriteRenderer()
    {
    }
    
    /// <summary>
    /// Copies sharedMaterial rather than material, so making the copy never creates a per-renderer
    /// material instance.
    /// </summary>
    public void Set(SpriteRenderer spriteRenderer)
    {
        this.sprite = spriteRenderer.sprite;
        this.flipX = spriteRenderer.flipX;
        this.flipY = spriteRenderer.flipY;
        this.material = spriteRenderer.sharedMaterial;
        this.color = spriteRenderer.color;
    }
}
