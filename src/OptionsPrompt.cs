/*
 * Shows a yes/no prompt, runs the supplied confirm or cancel callback, and moves gamepad focus to
 * the confirm button and back again. PromptAction records the focused gamepad button and the
 * selected object, then sets focus at the end of the frame. ConfirmAction or CancelAction hides
 * the frame and restores the recorded focus at the end of the frame, then clears both records.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class OptionsPrompt : MonoBehaviour
{
    /// <summary>
    /// Holds the object to reselect after the prompt. A caller may set it after PromptAction to
    /// override the captured selection, because SetGamepadSelection only fills it while it is null.
    /// </summary>
    [HideInInspector] public GameObject oldSelection;

    public GameObject promptFrame;
    public Text promptText;
    public GameObject confirmButton;

    private GameObject gamepadButtonOld;
    private Action actionToFire;
    private Action cancelActionToFire;

    private IEnumerator _ResetGamepadSelection()
    {
        yield return new WaitForEndOfFrame();

        // Focus is restored only when a gamepad is in use and a previous button was recorded; in
        // every other case the records are simply cleared.
        if (gamepadButtonOld && InputControl.instance.UsingGamepad)
        {
            InputControl.instance.gamepadButton = gamepadButtonOld;

            if (oldSelection)
                InputControl.instance.SetSelection(oldSelection);
            else
                InputControl.instance.SetSelection(gamepadButtonOld);
        }

        gamepadButtonOld = null;
        oldSelection = null;
    }

    private void ResetGamepadSelection()
    {
        StartCoroutine(_ResetGamepadSelection());
    }

    public void CancelAction()
    {
        cancelActionToFire?.Invoke();
        promptFrame.SetActive(false);
        ResetGamepadSelection();
    }

    public void ConfirmAction()
    {
        actionToFire?.Invoke();
        promptFrame.SetActive(false);
        ResetGamepadSelection();
    }

    private IEnumerator _SetGamepadSelection()
    {
        yield return new WaitForEndOfFrame();

        if (InputControl.instance.UsingGamepad)
        {
            InputControl.instance.SetGamepadButton(confirmButton);
        }
    }

    private void SetGamepadSelection()
    {
        gamepadButtonOld = InputControl.instance.gamepadButton;

        if (oldSelection == null)
        {
            oldSelection = EventSystem.current.currentSelectedGameObject;
        }

        StartCoroutine(_SetGamepadSelection());
    }

    public void PromptAction(string _promptText, Action action)
    {
        promptFrame.SetActive(true);
        promptText.text = _promptText;
        // Cleared so that a cancel callback left over from an earlier prompt cannot fire on this
        // one.
        cancelActionToFire = null;
        actionToFire = action;
        SetGamepadSelection();
    }

    public void PromptAction(string _promptText, Action actionOnConfirm, Action actionOnCancel)
    {
        promptFrame.SetActive(true);
        promptText.text = _promptText;
        actionToFire = actionOnConfirm;
        cancelActionToFire = actionOnCancel;
        SetGamepadSelection();
    }
}
