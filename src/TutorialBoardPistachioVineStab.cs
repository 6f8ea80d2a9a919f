/*
 * Makes a tutorial board show the vine stab prompt as either the Down or the Attack control,
 * following the player's input settings. It marks the sibling TutorialBoardText as a vine stab
 * board, and sets it up again whenever the down setting or the gamepad state changes. The down
 * object is shown only for the down setting while a gamepad is in use.
 */
using UnityEngine;

public class TutorialBoardPistachioVineStab : MonoBehaviour
{
    [SerializeField] private GameObject down;
    TutorialBoardText tutorialBoardText;

    bool useDownForVineStab;
    bool usingGamepad;

    void Start()
    {
        tutorialBoardText = GetComponent<TutorialBoardText>();
        useDownForVineStab = InputControl.instance.vineStabDown;
        tutorialBoardText.isVineStab = true;
        SetVinestab();
    }

    void Update()
    {
        // usingGamepad starts false, so the first frame on a gamepad triggers a refresh.
        if (InputControl.instance.vineStabDown != useDownForVineStab || usingGamepad != InputControl.instance.UsingGamepad)
        {
            useDownForVineStab = InputControl.instance.vineStabDown;
            SetVinestab();
            usingGamepad = InputControl.instance.UsingGamepad;
        }
    }

    void SetVinestab()
    {
        if (useDownForVineStab)
        {
            tutorialBoardText.control = "Down";
            down.SetActive(true);
        }
        else
        {
            tutorialBoardText.control = "Attack";
            down.SetActive(false);
        }

        // This overrides the branch above: keyboard players never see the down object.
        if (!InputControl.instance.UsingGamepad)
        {
            down.SetActive(false);
        }
    }
}
