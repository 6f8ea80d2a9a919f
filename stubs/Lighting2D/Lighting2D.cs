// Stand-in for the 2D lighting asset (Lighting 2D): light renderers and darkness settings keep their values; nothing is lit or drawn.
using UnityEngine;
using DG.Tweening;

public class LightingSpriteRenderer2D : MonoBehaviour
{
    public Color color = Color.white;
    public float alpha = 1f;
}

public class LightingManager2D : MonoBehaviour
{
    /// <summary>The scene's manager; one is made when the scene has none, as the asset does.</summary>
    public static LightingManager2D Get()
    {
        LightingManager2D manager = Object.FindObjectOfType<LightingManager2D>();
        if (manager == null)
        {
            manager = new GameObject("Lighting Manager 2D").AddComponent<LightingManager2D>();
        }
        return manager;
    }
}

public class LightingCommonSettings
{
    public Color darknessColor = Color.black;
}

public class LightingProfile
{
    public LightingCommonSettings commonSettings = new LightingCommonSettings();
}

public class Lighting2DSettings
{
    private static Lighting2DSettings instance;

    public LightingProfile profile = new LightingProfile();

    static Lighting2DSettings()
    {
        Host.Resetting += () => instance = null;
    }

    public static Lighting2DSettings Get()
    {
        if (instance == null)
        {
            instance = new Lighting2DSettings();
        }
        return instance;
    }
}

public static class Lighting2D
{
    /// <summary>The active profile's common settings, the same object as Lighting2DSettings.Get().profile.commonSettings.</summary>
    public static LightingCommonSettings commonSettings
    {
        get { return Lighting2DSettings.Get().profile.commonSettings; }
    }
}

public static class LightingSpriteRenderer2DTweenExtensions
{
    public static Tweener DOAlpha(this LightingSpriteRenderer2D target, float endValue, float duration)
    {
        return DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration);
    }
}
