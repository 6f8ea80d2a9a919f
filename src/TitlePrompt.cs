/*
 * Runs one shared modal prompt as either yes/no or OK. Opening sets the text, shows the right
 * buttons, stores the callbacks, and pops the prompt in from half scale over 0.2 s. Each click
 * hides the prompt and then runs the stored callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TitlePrompt : MonoBehaviour
{
    [SerializeField]
    GameObject prompt;
    [SerializeField]
    GameObject okButton;
    [SerializeField]
    GameObject yesNoButtons;
    [SerializeField]
    Text displayText;
    Action onClickYes;
    Action onClickNo;
    Action onClickOK;

    public void OpenPromptYesNo(string promptText, Action _onClickYes, Action _onClickNo = null)
    {
        yesNoButtons.SetActive(true);
        onClickYes = _onClickYes;
        // The no callback is optional, and ClickNo invokes it only when it is set.
        onClickNo = _onClickNo;
        displayText.text = promptText;
        prompt.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        // The scale tween is started before SetActive. The prompt still animates because the tween
        // drives the transform directly.
        prompt.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack, 2.5f);
        prompt.SetActive(true);
    }

    public void OpenPromptOK(string promptText, Action _onClickOK = null)
    {
        okButton.SetActive(true);
        onClickOK = _onClickOK;
        displayText.text = promptText;
        prompt.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        prompt.transform.DOScale(1, 0.2f).SetEase(Ease.OutBack, 2.5f);
        prompt.SetActive(true);
    }

    // Each click clears its handlers before it runs its own, so that one may open the next prompt.
    public void ClickYes()
    {
        // The handler is copied to a local first, so clearing the fields does not lose it.
        Action yes = onClickYes;
        CleanUp();
        ResetYesNoEvents();
        yes();
    }
    public void ClickNo()
    {
        Action no = onClickNo;
        CleanUp();
        ResetYesNoEvents();
        no?.Invoke();
    }
    public void ClickOK()
    {
        Action ok = onClickOK;
        CleanUp();
        onClickOK = null;
        // This also works if ok opens another prompt, because the fields are already cleared.
        ok?.Invoke();
    }

    void ResetYesNoEvents()
    {
        onClickYes = null;
        onClickNo = null;
    }

    void CleanUp()
    {
        prompt.SetActive(false);
        // Both button groups are hidden whichever kind of prompt was open, so the next open starts
        // from a clean state.
        yesNoButtons.SetActive(false);
        okButton.SetActive(false);
    }
}
