/*
 * Runs the title menu once the intro is over. Start gathers the menu screen's children and hides
 * the menu. LateUpdate then waits for TitleCard to set introFinished and for a key that is not a
 * mouse button, and opens the menu a single time through the menuOpen latch. OpenMainMenu pops the
 * buttons in and then hands gamepad focus to the play button. File select, credits and options
 * each hide the menu and title card when opened, and call OpenMainMenu again on the way back.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class TitleButtons : MonoBehaviour
{
    [SerializeField]
    GameObject menuScreen;
    [SerializeField]
    GameObject pressAnyButton;
    [SerializeField]
    GameObject creditsScreen;
    [SerializeField]
    GameObject titleCard;
    [SerializeField]
    GameObject playButton;
    [SerializeField]
    GameObject version;
    [SerializeField]
    GameObject copyright;

    [HideInInspector]
    public bool introFinished;

    FileSelect fileSelect;

    OptionsMain optionsMain;

    List<RectTransform> menuButtons = new List<RectTransform>();

    bool menuOpen;

    // Start is called before the first frame update
    void Start()
    {
        titleCard.SetActive(true);
        fileSelect = GetComponent<FileSelect>();
        // The button list is built once here, so children added to the menu screen later are not
        // animated by OpenMainMenu.
        foreach(Transform child in menuScreen.transform)
        {
            menuButtons.Add(child.GetComponent<RectTransform>());
        }
        menuScreen.SetActive(false);
    }

    private void SelectMenuButtonWithGamepad()
    {
        // Selection moves only while a gamepad is in use, but playButton is recorded as
        // gamepadButton either way.
        if (InputControl.instance.UsingGamepad == true)
        {
            InputControl.instance.SetSelection(playButton);
        }
        InputControl.instance.gamepadButton = playButton;
    }

    void OpenMainMenu()
    {
        menuScreen.SetActive(true);

        Sequence tweenSequence = DOTween.Sequence();
        for (int i = 0; i < menuButtons.Count; i++)
        {
            // Resetting to half scale on every call lets each return to the menu replay the pop
            // from the same size.
            menuButtons[i].localScale = new Vector3(0.5f, 0.5f, 1);
            // Join puts every button on the sequence's start, so all of them scale to 1 together
            // over 0.3 s with an OutBack overshoot of 2.5.
            tweenSequence.Join(menuButtons[i].DOScale(1, 0.3f).SetEase(Ease.OutBack, 2.5f));
        }
        tweenSequence.Play();
        tweenSequence.OnComplete(SelectMenuButtonWithGamepad);
    }

    private void LateUpdate()
    {
        // Input.anyKey is also true for mouse buttons, so the three mouse checks stop a click from
        // opening the menu.
        if (!menuOpen && introFinished && Input.anyKey && !Input.GetMouseButton(0) && !Input.GetMouseButton(1) && !Input.GetMouseButton(2))
        {
            menuOpen = true;
            OpenMainMenu();
            pressAnyButton.SetActive(false);
        }
    }

    private void SetAppInfo(bool enable)
    {
        copyright.SetActive(enable);
        version.SetActive(enable);
    }

    public void ClickPlay()
    {
        menuScreen.SetActive(false);
        titleCard.SetActive(false);
        SetAppInfo(false);
        fileSelect.ShowFiles();
    }

    public void BackFromFileSelect()
    {
        OpenMainMenu();
        titleCard.SetActive(true);
        SetAppInfo(true);
        fileSelect.Hide();
    }

    public void OpenCredits()
    {
        menuScreen.SetActive(false);
        titleCard.SetActive(false);
        creditsScreen.SetActive(true);
        creditsScreen.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        creditsScreen.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack, 2.5f);
    }
    public void CloseCredits()
    {
        OpenMainMenu();
        titleCard.SetActive(true);
        creditsScreen.SetActive(false);
    }

    public void OpenOptions()
    {
        // OptionsMain is looked up again on each open instead of being cached in Start.
        optionsMain = FindObjectOfType<OptionsMain>();
        menuScreen.SetActive(false);
        titleCard.SetActive(false);
        optionsMain.returnToPause = false;
        // Setting onClose to CloseOptions means closing options rebuilds this menu rather than
        // returning to a pause menu.
        optionsMain.onClose = CloseOptions;
        PauseMenu.instance.OpenOptions();
    }

    public void CloseOptions()
    {
        OpenMainMenu();
        titleCard.SetActive(true);
    }

    public void Quit()
    {
        Application.Quit();
    }
}
