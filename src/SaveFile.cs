/*
 * One save slot on the file screen. On start it fills its labels from the stored save data. A
 * click either loads the file and moves to the world map or, in erase mode, asks to delete it.
 * FileSelect drives the slot's enabling, hover refresh and erase mode, and the slot reports back
 * to FileSelect when it loads or after a deletion finishes. Deletion runs two tweens whose
 * callbacks reset the labels, pop the slot back in and then re-enable the buttons.
 */
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class SaveFile : MonoBehaviour
{
	public static Color deleteColor = new Color(1f, 0.8352941f, 0.8352941f);
	
	public static Color deleteColorTransparent = new Color(1f, 0.8352941f, 0.8352941f, 0.5f);
	
	public static Color deleteColorHighlight = new Color(1f, 0.85490197f, 0.93333334f);

	/// <summary>
	/// Shared by all slots so only one load can start; each slot resets it in Start when the scene
	/// loads.
	/// </summary>
	private static bool loadedFile;

	[HideInInspector]
	public bool deleteModeEnabled;

	[HideInInspector]
	public bool canSelectFile;

    [SerializeField]
    private int fileNum;

    [SerializeField]
    private FileSelect fileSelect;

    [SerializeField]
    private Text fileTitle;

    [SerializeField]
    private Text playTimeText;

    [SerializeField]
    private Text gemText;

    [SerializeField]
    private Text challengeCoinText;

    private const string deletePrompt = "Are you sure you want to delete this save file?\nIt will be gone forever!";

    private bool fileExists;

    private Button button;

    private Image image;

    private TitleMouseEvents mouseEvents;

    private TitlePrompt titlePrompt;

    // Start is called before the first frame update
    private void Start()
    {
	    loadedFile = false;
	    titlePrompt = FindObjectOfType<TitlePrompt>();
	    mouseEvents = GetComponent<TitleMouseEvents>();
	    button = GetComponent<Button>();
	    button.enabled = false;
	    image = GetComponent<Image>();
	    DisplayFileValues();
    }

    private void DisplayFileValues()
    {
	    PlayerValues saveFileData = PlayerData.GetSaveFileData(fileNum);
	    // With no save data, the labels keep whatever text they already had and fileExists stays
	    // false.
	    if (saveFileData != null)
	    {
		    fileExists = true;
		    fileTitle.text = "FILE " + fileNum;
		    gemText.text = saveFileData.gems.ToString();
		    int levelsWithThreeCoins = 0;
		    foreach (PlayerLevelStats playerLevelStat in saveFileData.playerLevelStats)
		    {
			    // Counts levels with at least three challenge coins, not the total number of
			    // coins.
			    if (playerLevelStat.challengeCoins.Count >= 3)
			    {
				    levelsWithThreeCoins++;
			    }
		    }
		    challengeCoinText.text = levelsWithThreeCoins.ToString();
		    // Play time is in seconds and is shown as hours:minutes. For example, 3725 gives 62
		    // minutes, 62 % 60 = 2, and 1 hour, so 1:02.
		    int seconds = Mathf.RoundToInt(saveFileData.playTime);
		    int minutes = (seconds / 60) % 60;
		    int hours = seconds / 3600;
		    string minutesText = ((minutes < 10) ? ("0" + minutes) : minutes.ToString());
		    playTimeText.text = hours + ":" + minutesText;
	    }
    }

    public void Hide()
    {
	    canSelectFile = false;
	    button.enabled = false;
	    mouseEvents.mouseOver = false;
    }

    public void SetButton(bool interactable)
    {
	    button.interactable = interactable;
	    button.enabled = interactable;
    }

    public void OnAnimationComplete()
    {
	    // A disabled slot stays unselectable; otherwise a pointer already over it gets its hover
	    // event again.
	    if (!button.interactable)
		    return;
	    canSelectFile = true;
	    button.enabled = true;
	    if (mouseEvents.mouseOver)
	    {
		    mouseEvents.OnMouseEvent();
	    }
    }

    public void ClickFile()
    {
	    if (!deleteModeEnabled)
	    {
		    LoadFile();
	    }
	    else if (fileExists)
	    {
		    PromptDelete();
	    }
    }

    public void LoadFile()
    {
		// The static flag stops a second click, on this or any other slot, from loading again.
		if (!canSelectFile || loadedFile)
			return;
		loadedFile = true;
		PlayerData.LoadSaveFile(fileNum);
        fileSelect.OnFileSelect();
        AudioManager.instance.StopMusicFadeOut();
        Transitions.DoTransition().SetScene("WorldMap")
	        .SetStyle(TransitionStyle.Fade, TransitionStyle.Circle)
	        .SetDuration(0.5f);
    }

    public void OnDeleteMode(bool deleteMode)
    {
	    deleteModeEnabled = deleteMode;
	    if (!deleteMode)
	    {
		    image.color = Color.white;
		    SetButton(true);
	    }
	    else if (deleteMode)
	    {
		    SetButton(fileExists);
		    image.color = (fileExists ? deleteColor : deleteColorTransparent);
	    }
    }

    public void PromptDelete()
    {
	    titlePrompt.OpenPromptYesNo(deletePrompt, 
		    DeleteFile);
    }

    private void EnableButtons()
    {
	    fileSelect.SetEraseButton(true);
	    fileSelect.OnFileDeleted();
    }

    private void FileDeleteFailed()
    {
	    fileSelect.SetEraseButton(true);
	    SetButton(true);
    }

    private void ResetFileText()
    {
	    // After the spin to 180 degrees, the slot jumps to -150 and swings back to its resting
	    // angle; when that finishes, EnableButtons restores the erase button and reapplies erase
	    // mode.
	    transform.localRotation = Quaternion.Euler(0f, 0f, -150f);
	    transform.DOLocalRotate(new Vector3(0f, 0f, mouseEvents.rotation), 0.4f).SetEase(Ease.OutBack).OnComplete(EnableButtons);
	    image.color = deleteColorTransparent;
	    SetButton(false);
	    fileTitle.text = "EMPTY";
	    playTimeText.text = "-";
	    gemText.text = "-";
	    challengeCoinText.text = "-";
    }

    public void DeleteFile()
    {
	    bool canErase = PlayerData.DeleteSaveFile(fileNum);
	    // All slots lock first; on failure, only this slot and the erase button are re-enabled
	    // when the prompt is dismissed.
	    fileSelect.SetButtons(interactable: false);
	    if (canErase)
	    {
		    fileSelect.SetEraseButton(false);
		    // The shrink and the spin both last 0.5 s; their callbacks pop the slot back in and
		    // reset its text.
		    transform.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(AnimateIn);
		    transform.DOLocalRotate(new Vector3(0f, 0f, 180f), 0.5f).SetEase(Ease.InBack).OnComplete(ResetFileText);
		    fileExists = false;
	    }
	    else
	    {
		    titlePrompt.OpenPromptOK("Insufficient user permissions.\nCould not erase file.", FileDeleteFailed);
	    }
    }

    public void AnimateIn()
    {
	    // Starts at 0.8 scale and overshoots strongly on the way back to 1.
	    transform.localScale = Vector3.one * 0.8f;
	    transform.DOScale(1f, 0.4f).SetEase(Ease.OutBack, 5.25f);
    }
}
