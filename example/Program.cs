// The start: plays Unity's part for the game's scripts on the stand-in engine. It sets the build's
// scene list, registers the scene builders, builds the first scene, runs frames of 1/60 s and feeds
// the keys and gamepad axes read from standard input (and the pointer: "@path" points at an object;
// "text types into the selected input field); --joystick=NAME presents a joystick; when it ends it
// lists what is on screen.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public static class Program
{
    const float FrameTime = 1f / 60f;

    public static int Main(string[] args)
    {
        Debug.isDebugBuild = args.Contains("--debug");
        string start = args.FirstOrDefault(a => !a.StartsWith("--"));
        SceneManager.Loaded += name => Console.WriteLine("Loaded scene '" + name + "'");
        Scenes.Register();
        if (start != null && !SceneManager.buildScenes.Contains(start))
        {
            Console.Error.WriteLine("No scene named '" + start + "' in the build: " + string.Join(", ", SceneManager.buildScenes));
            return 1;
        }
        Input.SetJoystickNames(args.Where(a => a.StartsWith("--joystick=")).Select(a => a.Substring(11)).ToArray());
        SceneManager.LoadScene(start ?? SceneManager.buildScenes[0]);
        Host.Step(FrameTime);

        string line;
        string[] axes = new string[0];
        while (Console.IsInputRedirected && (line = Console.In.ReadLine()) != null && !Application.quitRequested)
        {
            if (line.StartsWith("@"))
            {
                GameObject target = GameObject.Find(line.Substring(1).Trim());
                EventSystem.MovePointer(target);
                if (target != null && Camera.main != null) Input.mousePosition = Camera.main.WorldToScreenPoint(target.transform.position);
                continue;
            }
            if (line.StartsWith("\""))
            {
                Input.inputString = line.Substring(1);
                Host.Step(FrameTime);
                continue;
            }
            string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            string[] held = parts[0] == "-" ? new string[0] : parts[0].Split('+');
            KeyCode[] keys = held.Where(k => !k.Contains('=')).Select(k => Enum.Parse<KeyCode>(k, true)).ToArray();
            foreach (string axis in axes) Input.SetAxis(axis, 0f);
            axes = held.Where(k => k.Contains('=')).Select(k => k.Split('=')[0]).ToArray();
            foreach (string axis in held.Where(k => k.Contains('='))) Input.SetAxis(axis.Split('=')[0], float.Parse(axis.Split('=')[1], CultureInfo.InvariantCulture));
            int frames = parts.Length > 1 ? int.Parse(parts[1]) : 1;
            Input.SetKeys(new KeyCode[0]);
            for (int i = 0; i < frames && !Application.quitRequested; i++)
            {
                Input.SetKeys(keys);
                Host.Step(FrameTime);
            }
        }
        Input.SetKeys(new KeyCode[0]);
        for (int i = 0; i < 10 / FrameTime && !Application.quitRequested; i++)
        {
            Host.Step(FrameTime);
        }
        ScreenListing.Print();
        return 0;
    }
}
