// Host-side stand-in for the screen (nothing is drawn here): when the example ends it lists the
// active scene and each active object in it, with its position and the text of a shown UI Text;
// then, as nothing is heard or lit either, each playing sound (clip, volume, time) and the 2D
// lighting's darkness colour where a scene uses the lighting.
using System.Globalization;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class ScreenListing
{
    public static void Print()
    {
        Scene scene = SceneManager.GetActiveScene();
        Console.WriteLine("Screen: scene '" + scene.name + "'");
        foreach (GameObject root in scene.GetRootGameObjects())
        {
            Print(root.transform, root.name);
        }
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
        {
            if (source.isPlaying) Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  Playing: {0} volume {1:F2} at {2:F2} s", source.clip.name, source.volume, source.time));
        }
        if (UnityEngine.Object.FindObjectOfType<LightingManager2D>() != null)
        {
            Color dark = Lighting2D.commonSettings.darknessColor;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "  Darkness: ({0:F2}, {1:F2}, {2:F2})", dark.r, dark.g, dark.b));
        }
    }

    static void Print(Transform t, string path)
    {
        if (!t.gameObject.activeSelf) return;
        Text text = t.GetComponent<Text>();
        Console.WriteLine("  " + path + " " + t.position + (text != null && text.enabled ? " \"" + text.text + "\"" : ""));
        foreach (Transform child in t)
        {
            Print(child, path + "/" + child.name);
        }
    }
}
