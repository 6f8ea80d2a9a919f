/*
 * Runs a simpler title screen. Start plays the title music, hides the buttons and starts three
 * coroutines. The first spawns wind without end, the second starts the title animation after 0.5
 * s, and the third fades and raises the buttons one by one after 2.75 s. The button handlers
 * switch between the button, level-select and credits frames and move gamepad focus. buttonsUsed
 * is a latch, so only one scene transition or quit can start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TitleScreen : MonoBehaviour
{
    [SerializeField]
    Camera cam;
    [SerializeField]
    Animator titleAnim;
    [SerializeField]
    GameObject creditsFrame;
    [SerializeField]
    GameObject buttonFrame;
    [SerializeField]
    GameObject levelSelectFrame;
    [SerializeField]
    GameObject controlSchemeFrame;
    [SerializeField]
    GameObject closeCreditsButton;
    [SerializeField]
    GameObject arrowKeyButton;
    [SerializeField]
    GameObject level1Button;
    [SerializeField]
    GameObject[] buttons;
    [SerializeField]
    GameObject[] wind;

    bool buttonsUsed;

    GameObject gamepadButton;

    EventSystem eventSystem;

    void Start()
    {
        // With no AudioManager, Start returns before anything is set up, including eventSystem.
        if(AudioManager.instance == null) { return; }

        AudioManager.instance.PlayMusic("Title");
        eventSystem = InputControl.instance.gameObject.GetComponent<EventSystem>();
        for(int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetActive(false);
        }
        StartCoroutine(SpawnWind());
        StartCoroutine(DisplayTitle());
        StartCoroutine(DisplayButtons());
    }

    IEnumerator DisplayTitle()
    {
        yield return new WaitForSeconds(0.5f);
        titleAnim.SetBool("Appear", true);
    }

    void SetupButton(GameObject button, RectTransform buttonRectTransform)
    {
        button.GetComponent<Text>().color = new Color(1f, 1f, 1f, 0f);
        // Each button starts transparent and 20 units lower. TweenButton moves it up 20 from
        // wherever it is, which brings it back to its original height.
        buttonRectTransform.transform.localPosition -= new Vector3(0, 20, 0);
    }

    void TweenButton(GameObject button, RectTransform buttonRectTransform)
    {
        button.gameObject.SetActive(true);
        button.GetComponent<Text>().DOColor(new Color(1f, 1f, 1f, 1f), 0.5f);
        button.transform.DOLocalMoveY(buttonRectTransform.transform.localPosition.y + 20, 0.5f);
    }

    IEnumerator DisplayButtons()
    {
        List<RectTransform> rectTransforms = new List<RectTransform>();
        for (int i = 0; i < buttons.Length; i++)
        {
            rectTransforms.Add(buttons[i].GetComponent<RectTransform>());
            // rectTransforms is filled in the same order as buttons, so one index serves both
            // lists in the reveal loop.
            SetupButton(buttons[i], rectTransforms[i]);
        }
        yield return new WaitForSeconds(2.75f);
        for (int i = 0; i < buttons.Length; i++)
        {
            TweenButton(buttons[i], rectTransforms[i]);
            // The 0.1 s wait between buttons staggers their reveal.
            yield return new WaitForSeconds(0.1f);
        }
        
        // Default gamepad focus is the third button, so at least three buttons are needed.
        InputControl.instance.gamepadButton = buttons[2];
        if (InputControl.instance.UsingGamepad)
        {
            eventSystem.SetSelectedGameObject(buttons[2].gameObject);
        }
    }

    IEnumerator SpawnWind()
    {

        // The loop has no exit and only stops when the coroutine is stopped, for example when this
        // object is disabled or destroyed.
        while (true)
        {
            yield return new WaitForSeconds(Random.Range(0.15f, 0.35f));
            // The int form of Random.Range excludes its upper bound, so any wind prefab can be
            // picked.
            Instantiate(wind[Random.Range(0, wind.Length)]);
        }
    }

    /// <summary>
    /// DoButtons hides the buttons again and replays the full delayed reveal.
    /// </summary>
    void DoButtons()
    {
        for(int i = 0; i < buttons.Length; i++)
        {
            buttons[i].SetActive(false);
        }
        StartCoroutine(DisplayButtons());
    }

    public void SetControlsToArrowKeys()
    {
        // The latch makes repeated clicks during the 0.5 s transition do nothing.
        if (buttonsUsed) { return; }
        buttonsUsed = true;
        AudioManager.instance.StopMusic("Title");
        Transitions.DoTransition().SetScene(2).UnloadLevelObjects().SetDuration(0.5f);
    }

    public void SetControlsToWASD()
    {
        if (buttonsUsed) { return; }
        buttonsUsed = true;
        AudioManager.instance.StopMusic("Title");
        Transitions.DoTransition().SetScene(5).SetDuration(0.5f).UnloadLevelObjects();
    }

    public void PlayGame()
    {
        buttonFrame.SetActive(false);
        levelSelectFrame.SetActive(true);
        InputControl.instance.gamepadButton = level1Button;
        if (InputControl.instance.UsingGamepad)
        {
            eventSystem.SetSelectedGameObject(level1Button);
        }
    }

    public void ShowCredits()
    {
        buttonFrame.SetActive(false);
        creditsFrame.SetActive(true);
        InputControl.instance.gamepadButton = closeCreditsButton;
        if (InputControl.instance.UsingGamepad)
        {
            eventSystem.SetSelectedGameObject(closeCreditsButton);
        }
    }

    public void CloseCredits()
    {
        creditsFrame.SetActive(false);
        buttonFrame.SetActive(true);
        InputControl.instance.gamepadButton = buttons[2];
        if (InputControl.instance.UsingGamepad)
        {
            eventSystem.SetSelectedGameObject(buttons[1]);
        }
    }

    public void LoadLevelOnButtonClick(int levelNum)
    {
        if (!buttonsUsed)
        {
            buttonsUsed = true;
            AudioManager.instance.StopMusic("Title");
            Transitions.DoTransition().SetScene(levelNum).UnloadLevelObjects().SetDuration(0.5f);
        }
    }

    public void ExitGame()
    {
        // Quit is refused once a scene transition has begun.
        if (!buttonsUsed)
        {
            Application.Quit();
        }
    }
}
