/*
 * Runs the developer console's commands: each public method takes one string argument, even when
 * unused, and changes a setting such as scene, time scale, enemies, invincibility, character, HUD
 * or cursor. On/off arguments go through StringToBoolean. HUD, version text and cursor state live
 * in static fields so they outlast scene loads. Start waits one frame and reapplies a hidden HUD
 * or version text, and LateUpdate keeps a hidden cursor hidden.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;
using MEC;
using System.Collections.Generic;

public class ConsoleCommands : MonoBehaviour
{
    static bool HUDEnabled = true;
    static bool versionTextEnabled = true;
    static bool cursorHidden = false;

    [SerializeField]
    GameObject fairy = null;

    [SerializeField]
    GameObject versionText = null;

    DeveloperConsole console;
    Player player;

    private void Start()
    {
        player = Player.instance;
        console = GetComponent<DeveloperConsole>();
        Timing.RunCoroutine(DisableHUDOnStart());
    }

    /// <summary>
    /// Waits one frame, then acts only on settings that were turned off; the default of true needs
    /// no action.
    /// </summary>
    IEnumerator<float> DisableHUDOnStart()
    {
        yield return Timing.WaitForOneFrame;

        if (!HUDEnabled)
        {
            ShowHUD("0");
        }

        if (!versionTextEnabled)
        {
            ShowAppVersion("0");
        }
    }

    /// <summary>
    /// Only the exact string "1" is true; "true", "0", "yes" or null all give false.
    /// </summary>
    bool StringToBoolean(string input)
    {
        if (input == "1")
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void Help(string parameter)
    {
        string output = "";
        // Joins the command names with ", " and leaves a trailing separator, e.g. "a, b, "; with
        // no commands it logs an empty string.
        foreach (string key in console.commands.Keys)
        {
            output = output + key + ", ";
        }
        console.Log(output);
    }

    public void LoadLevel(string levelName)
    {
        int sceneCount = SceneManager.sceneCountInBuildSettings;

        for (int i = 0; i < sceneCount; i++)
        {
            // Compares the scene file name without folder or extension, case-sensitively; an
            // unknown name does nothing.
            if (Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) == levelName)
            {
                PauseMenu.instance.ExitToOtherScene(levelName, TransitionStyle.Circle);
                return;
            }
        }
    }

    public void Quit(string parameter)
    {
        Debug.Log("Quitting application...");
        Application.Quit();
    }

    public void SetTimeScale(string time)
    {
        float parsed;
        // Unparseable input leaves the time scale unchanged.
        if(float.TryParse(time, out parsed))
        {
            Time.timeScale = parsed;
        }
    }

    public void Give(string parameter)
    {
        if (parameter.ToLower() == "fairy")
        {
            // Only one fairy at a time: the command is ignored while the player already has one.
            if(player.fairy == null)
            {
                Fairy fairy = Instantiate(this.fairy).GetComponent<Fairy>();
                fairy.transform.position = player.rb.position;
                player.fairy = fairy;
            }
        }
    }

    public void PauseEnemies(string parameter)
    {
        if (EnemyManager.instance != null)
        {
            EnemyManager.instance.pauseEnemies = StringToBoolean(parameter);
        }
    }

    public void SetEnemiesActive(string parameter)
    {
        if (EnemyManager.instance != null)
        {
            EnemyManager.instance.gameObject.SetActive(StringToBoolean(parameter));
        }
    }

    public void GodMode(string parameter)
    {
        if (Player.instance)
        {
            Player.instance.invincible = StringToBoolean(parameter);
        }
    }

    public void ShowHUD(string parameter)
    {
        // Covers every Canvas under this object's parent; the default GetComponentsInChildren call
        // leaves out inactive ones.
        var canvases = transform.parent.GetComponentsInChildren<Canvas>();
        bool show = StringToBoolean(parameter);
        HUDEnabled = show;
        for (int i = 0; i < canvases.Length; i++)
        {
            // Skips a Canvas on this object's own transform, so that one is never disabled.
            if (canvases[i].transform != transform)
            {
                canvases[i].enabled = show;
            }
        }
    }

    public void ShowAppVersion(string parameter)
    {
        bool show = StringToBoolean(parameter);
        versionTextEnabled = show;
        versionText.SetActive(show);
    }

    public void SetCharacter(string parameter)
    {
        string character = parameter.ToLower();
        void SetChar(int charIndex)
        {
            Player.instance.characterSwapping.SwapToCharacter(charIndex, true);
        }

        // Accepts either the index or the name, case-insensitively; any other text is ignored.
        switch(character)
        {
            case "0":
            case "cardinal":
                SetChar(0); break;
            case "1":
            case "azura":
                SetChar(1); break;
            case "2":
            case "pistachio":
                SetChar(2); break;
            case "3":
            case "banana":
                SetChar(3); break;
        }
    }

    public void HideCursor(string parameter)
    {
        // Stores the flag and sets visibility to its inverse in one step.
        Cursor.visible = !(cursorHidden = StringToBoolean(parameter));
    }

    private void LateUpdate()
    {
        // Reasserted every frame so a hidden cursor stays hidden even if other code shows it.
        if(cursorHidden)
            Cursor.visible = false; 
    }
}
