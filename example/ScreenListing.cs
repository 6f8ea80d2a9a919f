// Host-side stand-in for the screen (nothing is drawn here): when the example ends it lists the
// active scene and each active object in it, with its position and the text of a shown UI Text.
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
