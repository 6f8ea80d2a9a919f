/*
 * Runs the in-game pause screen: opening it freezes game time, hides the normal HUD behind a
 * backdrop, shows the current character's portrait and pauses audio, and Resume reverses each of
 * these. SetPause toggles between the two using isOpen. Start caches the button list and, outside
 * levels, shrinks the layout to Resume, Options, Help and Quit. The exit methods set inUse, lock
 * the buttons and start a Transitions effect that loads another scene. Once inUse is set, Resume,
 * the submenu methods and further exits do nothing. The static instance is assigned in Start and
 * is what other classes use to reach this menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using MEC;

public class PauseMenu : MonoBehaviour
{
    /// <summary>
    /// Becomes true only on the first OpenPause while closed, so reopening after a submenu does not
    /// pause the audio twice or replay the pause sound.
    /// </summary>
    [HideInInspector] public bool isOpen = false;

    [SerializeField] private OptionsMain options = null;
    /// <summary>
    /// Turned off while paused and back on at resume; the backdrop is always set to the opposite
    /// state.
    /// </summary>
    [SerializeField] private GameObject[] UIToHide = null;

    [SerializeField] GameObject pauseMenu = null;
    [SerializeField] GameObject resumeButton = null;
    [SerializeField] GameObject backdrop = null;
    [SerializeField] Transform characters = null;
    /// <summary>
    /// Filled in Start from every direct child of the buttons container, then enabled or disabled
    /// together by SetPauseButtons.
    /// </summary>
    List<Button> pauseMenuButtons = new List<Button>();
    [SerializeField] GameObject smallContainer = null;
    [SerializeField] GameObject normalContainer = null;
    [SerializeField] RectTransform pauseContainer = null;
    [SerializeField] RectTransform buttons = null;
    GameObject currentCharacter;
    RectTransform returnToMap;
    RectTransform restartLevel;
    RectTransform quitToTitle;

    public static PauseMenu instance;
    float sfxVolume;
    /// <summary>
    /// Set by ExitToOtherScene and never cleared in this class, so after an exit starts the menu
    /// ignores further button presses.
    /// </summary>
    bool inUse;
    /// <summary>
    /// Cleared by OpenSubmenu and ExitToOtherScene; nothing in this class sets it back to true.
    /// </summary>
    public bool canOpen = true;

    void Start()
    {
        instance = this;

        foreach (Transform button in buttons)
        {
            pauseMenuButtons.Add(button.GetComponent<Button>());
        }

        // Find searches only direct children of buttons by exact name, so these children must
        // exist under these names.
        returnToMap = buttons.Find("ReturnToMap").GetComponent<RectTransform>();
        quitToTitle = buttons.Find("QuitToTitle").GetComponent<RectTransform>();
        restartLevel = buttons.Find("RestartLevel").GetComponent<RectTransform>();

        // Outside levels there is no map or restart, so the layout is collapsed once here.
        if (!LevelUIMain.instance.isLevel)
        {
            SetupUIOutsideLevels();
        }
    }

    void SetPauseButtons(bool enable)
    {
        for (int i = 0; i < pauseMenuButtons.Count; i++)
        {
            pauseMenuButtons[i].interactable = enable;
            pauseMenuButtons[i].enabled = enable;
        }
    }

    void SetUIDisplay(bool enable = true)
    {
        for (int i = 0; i < UIToHide.Length; i++)
        {
            UIToHide[i].SetActive(enable);
        }

        backdrop.SetActive(!enable);
    }

    public void UnloadLevelObjects()
    {
        CleanUpLevel.ResetLevel();
    }

    /// <summary>
    /// Hides every portrait, then shows the child whose index is Player.currentCharacter; that
    /// index must be below the child count of characters.
    /// </summary>
    void SetCharacter()
    {
        foreach (Transform character in characters)
        {
            character.gameObject.SetActive(false);
        }

        // OpenPause activates pauseMenu before calling this, so the check passes unless a parent
        // of pauseMenu is inactive.
        if (pauseMenu.activeInHierarchy)
        {
            currentCharacter = characters.GetChild(Player.currentCharacter).gameObject;
            currentCharacter.SetActive(true);
        }
    }

    void SetupUIOutsideLevels()
    {
        // Worked example: ReturnToMap at y -40 and QuitToTitle at y -120 give a difference of 80,
        // so the button group moves 80 down and the container moves 20 down.
        float difference = returnToMap.anchoredPosition.y - quitToTitle.anchoredPosition.y;

        smallContainer.SetActive(true);
        normalContainer.SetActive(false);

        buttons.anchoredPosition = new Vector2(0f, buttons.anchoredPosition.y - difference);
        pauseContainer.anchoredPosition = new Vector2(0f, pauseContainer.anchoredPosition.y - difference * 0.25f);

        characters.gameObject.SetActive(false);
        // QuitToTitle takes the slot left by RestartLevel, which is hidden next.
        quitToTitle.anchoredPosition = restartLevel.anchoredPosition;

        returnToMap.gameObject.SetActive(false);
        restartLevel.gameObject.SetActive(false);

        Button exitButton = buttons.Find("QuitToTitle").GetComponent<Button>();
        Button optionButton = buttons.Find("Options").GetComponent<Button>();
        Button helpButton = buttons.Find("Help").GetComponent<Button>();
        Button resumeButton = buttons.Find("Resume").GetComponent<Button>();

        // Explicit mode follows only the links assigned here, so the hidden buttons cannot be
        // reached with a gamepad; unset directions lead nowhere.
        var nav = new Navigation();
        nav.mode = Navigation.Mode.Explicit;
        nav.selectOnUp = optionButton;
        exitButton.navigation = nav;

        nav = new Navigation();
        nav.mode = Navigation.Mode.Explicit;
        nav.selectOnDown = exitButton;
        nav.selectOnUp = resumeButton;
        nav.selectOnRight = helpButton;
        optionButton.navigation = nav;

        nav = new Navigation();
        nav.mode = Navigation.Mode.Explicit;
        nav.selectOnDown = exitButton;
        nav.selectOnUp = resumeButton;
        nav.selectOnLeft = optionButton;
        helpButton.navigation = nav;
    }

    public void SetPause()
    {
        //Only allow the player to pause when the pause menu is enabled and if the player input is enabled
        if (canOpen && !PlayerInput.instance.inputDisabled)
        {
            //If the game is not paused, pause it, if it is, resume
            if ((!pauseMenu.activeInHierarchy && Time.timeScale == 1f) || pauseMenu.activeInHierarchy)
            {
                if (!isOpen)
                {
                    OpenPause();
                }
                else
                {
                    Resume();
                }
            }
        }
    }

    /// <summary>
    /// Selection waits one frame after the menu is activated, then falls back to the Resume button
    /// when no target is given.
    /// </summary>
    IEnumerator<float> _SetGamepadSelection(GameObject buttonToSelect = null)
    {
        yield return Timing.WaitForOneFrame;

        if (buttonToSelect != null)
        {
            InputControl.instance.SetGamepadButton(buttonToSelect);
        }
        else
        {
            InputControl.instance.SetGamepadButton(resumeButton);
        }
    }

    public void OpenPause(GameObject buttonToSelect = null)
    {
        //Only allow the player to pause when the pause menu is enabled and if the player input is enabled
        if (canOpen && !PlayerInput.instance.inputDisabled)
        {
            //Pause the game and enable the menu itself
            pauseMenu.SetActive(true);
            // Freezes everything driven by scaled time until Resume or a transition sets the scale
            // again.
            Time.timeScale = 0f;
            PlayerInput.instance.pauseTimer = 0f;
            SetCharacter();
            SetUIDisplay(false);

            // Runs on every open, including a return from a submenu, so the given button or Resume
            // regains gamepad focus.
            Timing.RunCoroutine(_SetGamepadSelection(buttonToSelect));

            if (!isOpen)
            {
                //Mark the pause comment as visible to prevent Death Mouse weirdness
                isOpen = true;

                //Pause the audio to create the muffled sound
                AudioManager.instance.PauseMusic();
                AudioManager.instance.PauseSounds();

                //Play a sound effect when the game is paused
                AudioManager.instance.PlaySound(SoundEffects.UI, "Pause");
            }
        }
    }

    /// <summary>
    /// The pause menu counts as closed even if it is reached from a submenu, because isOpen stays
    /// true while a submenu is shown.
    /// </summary>
    public void Resume()
    {
        if (!inUse)
        {
            //Clear the selection and disable the pause menu
            EventSystem.current.SetSelectedGameObject(null);
            pauseMenu.SetActive(false);

            //Unpause the game
            Time.timeScale = 1f;

            SetUIDisplay(true);

            //Mark the pause comment as NOT visible to prevent Death Mouse weirdness
            isOpen = false;

            //Unpause the audio to return it to normal
            AudioManager.instance.UnpauseMusic();
            AudioManager.instance.UnpauseSounds();
        }
    }

    /// <summary>
    /// Hides the menu but leaves time frozen, isOpen true and the audio paused. Clearing canOpen
    /// makes SetPause and OpenPause ignore requests until canOpen is set again.
    /// </summary>
    public void OpenSubmenu()
    {
        if (!inUse)
        {
            EventSystem.current.SetSelectedGameObject(null);
            canOpen = false;
            pauseMenu.SetActive(false);
        }
    }

    public void OpenOptions()
    {
        if (!inUse)
        {
            //Hide the pause menu to make room for the options menu
            OpenSubmenu();

            options.OpenOptions();
        }
    }

    public void ExitToOtherScene(string sceneName, TransitionStyle transitionOut = TransitionStyle.Circle)
    {
        if (!inUse)
        {
            // Set before anything else so a second click during the transition is ignored.
            inUse = true;
            SetPauseButtons(false);

            //Stop the music and unpause it to reset the pitch
            AudioManager.instance.UnpauseMusic();
            AudioManager.instance.StopMusic();

            // Stops the pause key from reopening the menu while the scene changes.
            canOpen = false;

            // Covers the screen with a 0.5 s fade, loads sceneName, then uncovers with
            // transitionOut over 0.8 s, clearing level objects during the load.
            Transitions.DoTransition()
                .SetScene(sceneName)
                .SetStyle(TransitionStyle.Fade, transitionOut)
                .SetDuration(0.5f, 0.8f)
                .UnloadLevelObjects();
        }
    }

    public void RestartLevel()
    {
        // Set before the reload begins so the reloaded level plays its intro.
        LevelIntroduction.doAnimationOnLoad = true;
        // Reloads the current scene by name and uses a fade on both sides instead of the circle.
        ExitToOtherScene(SceneManager.GetActiveScene().name, TransitionStyle.Fade);
    }

    public void ExitToTitle()
    {
        ExitToOtherScene("NewTitle");
    }

    public void ExitToWorldMap()
    {
        ExitToOtherScene("WorldMap");
    }
}
