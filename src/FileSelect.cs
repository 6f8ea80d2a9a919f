/*
 * Runs the save-slot menu: it collects the slots from the container's children, reveals them one
 * by one, and then lets the slots and buttons take input. It also toggles erase mode across every
 * slot and locks all input once a file is chosen. SaveFile calls back into it to lock, unlock and
 * refresh the slots around loading and deleting.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class FileSelect : MonoBehaviour
{
    [SerializeField]
    private Transform cloudContainer;

    [SerializeField]
    private GameObject mainContainer;

    [SerializeField]
    private GameObject buttonContainer;

    [SerializeField]
    private Button backButton;

    [SerializeField]
    private Button eraseButton;

    private List<SaveFile> files = new List<SaveFile>();

    private List<Image> fileImages = new List<Image>();

    private Image backButtonImg;

    private Text eraseText;

    private Text backButtonText;

    private Color defaultTextColor;

    private bool deleteModeEnabled;

    private void Start()
    {
	    cloudContainer.gameObject.SetActive(false);
	    buttonContainer.SetActive(false);
	    mainContainer.SetActive(false);
	    backButtonImg = backButton.GetComponent<Image>();
	    backButtonText = backButton.GetComponentInChildren<Text>(true);
	    eraseText = eraseButton.GetComponentInChildren<Text>(true);
	    defaultTextColor = backButtonText.color;
	    // Slots are taken in child order, so files and fileImages line up by index; every child
	    // needs a SaveFile.
	    foreach (Transform item in cloudContainer)
	    {
		    item.gameObject.SetActive(false);
		    files.Add(item.GetComponent<SaveFile>());
		    fileImages.Add(item.GetComponent<Image>());
	    }
    }

    public void ShowFiles()
    {
	    Timing.RunCoroutine(_ShowFiles().CancelWith(gameObject));
    }

    private IEnumerator<float> _ShowFiles()
    {
	    cloudContainer.gameObject.SetActive(true);
	    mainContainer.SetActive(true);
		float pitch = 1f;
	    // Each slot appears 0.2 s after the previous one, with a pop one tenth higher in pitch:
	    // 1.0, 1.1, 1.2 and so on.
	    for (int i = 0; i < files.Count; i++)
	    {
		    files[i].gameObject.SetActive(true);
		    files[i].AnimateIn();
			AudioManager.instance.PlaySound(SoundEffects.UI, "Pop", false, 0f, pitch);
		    pitch += 0.1f;
		    yield return Timing.WaitForSeconds(0.2f);
	    }
	    buttonContainer.SetActive(true);
	    buttonContainer.transform.localScale = Vector3.one * 0.8f;
	    buttonContainer.transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack, 2f);
	    // Slots become selectable only after every one has animated in.
	    for (int j = 0; j < files.Count; j++)
	    {
		    files[j].OnAnimationComplete();
	    }
	    if (InputControl.instance.UsingGamepad)
	    {
		    // Needs at least one slot; the first slot is the default gamepad target.
		    InputControl.instance.SetSelection(files[0].gameObject);
	    }
	    InputControl.instance.gamepadButton = files[0].gameObject;
    }

    public void OnFileSelect()
    {
	    // Locks every slot and both buttons so nothing can be clicked while the chosen file loads.
	    SetButtons(interactable: false);
	    backButton.interactable = false;
	    eraseButton.interactable = false;
    }

    public void Hide()
    {
	    cloudContainer.gameObject.SetActive(false);
	    buttonContainer.SetActive(false);
	    mainContainer.SetActive(false);
	    foreach (Transform item in cloudContainer)
		    item.gameObject.SetActive(false);
	    for (int i = 0; i < files.Count; i++)
		    files[i].Hide();
    }

    public void SetButtons(bool interactable, bool checkForMouseOver = false)
    {
	    for (int i = 0; i < files.Count; i++)
	    {
		    files[i].SetButton(interactable);
		    if (checkForMouseOver)
		    {
			    // Reapplies selectability so a slot already under the pointer regains its hover
			    // state.
			    files[i].OnAnimationComplete();
		    }
	    }
    }

    public void SetEraseButton(bool interactable)
    {
	    eraseButton.interactable = interactable;
	    eraseButton.enabled = interactable;
    }

    public void ClickEraseButton()
    {
	    // Each press flips erase mode: every slot is told the new mode, the back button is dimmed
	    // to half alpha and disabled, and the label switches between ERASE FILE and CANCEL.
	    deleteModeEnabled = !deleteModeEnabled;
	    for (int i = 0; i < files.Count; i++)
	    {
		    files[i].OnDeleteMode(deleteModeEnabled);
		    backButton.interactable = !deleteModeEnabled;
		    Color imageColor = (deleteModeEnabled ? new Color(1f, 1f, 1f, 0.5f) : Color.white);
		    Color textColor = (deleteModeEnabled ? new Color(defaultTextColor.r, defaultTextColor.g, defaultTextColor.b, 0.5f) : defaultTextColor);
		    backButtonText.color = textColor;
		    backButtonImg.color = imageColor;
		    eraseText.text = (deleteModeEnabled ? "CANCEL" : "ERASE FILE");
	    }
    }

    public void OnFileDeleted()
    {
	    // Reapplies the current mode to every slot after a deletion, so the emptied slot drops out
	    // of erase selection.
	    for (int i = 0; i < files.Count; i++)
	    {
		    files[i].OnDeleteMode(deleteModeEnabled);
		    files[i].OnAnimationComplete();
	    }
    }
}
