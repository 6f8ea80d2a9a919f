/*
 * Drives a tabbed help screen opened from the pause menu. Bookmarks and tabs are matched by index:
 * bookmark 0 is the exit button with no tab, and bookmark i for i ≥ 1 pairs with tab child i-1.
 * SwitchTab shows one tab and raises its bookmark by 11 units, while HighlightExit raises only the
 * exit bookmark. The bumper buttons move selection between bookmarks, which HelpUITabs turns into
 * tab switches. Closing hands control back to the pause menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using MEC;
using UnityEngine.UI;

public class HelpUI : MonoBehaviour
{
    private GameObject initButton, currentTab;
    private GameObject[] tabs;
    private RectTransform exitBut;
    private RectTransform[] bookmarks;
    private Image exitImage;
    private int tabIndex = 0;
    [SerializeField]  private GameObject main, pauseMenuOptionsButton;
    [SerializeField] private Transform tabContainer, bookmarkContainer;
    [SerializeField] private Sprite defaultCloseSprite, gamepadCloseSprite;
    [SerializeField] private Text vineStabText;

    private const int bookmarkHeightOnSelect = 11;
    // Start is called before the first frame update
    void Start()
    {
        // Both arrays are sized from the bookmark count, so the tab container needs at least one
        // child fewer than there are bookmarks. tabs[0] stays null for the exit bookmark.
        tabs = new GameObject[bookmarkContainer.childCount];
        bookmarks = new RectTransform[bookmarkContainer.childCount];
        
        for (int i = 0; i < bookmarkContainer.childCount; i++)
        {
            if (i != 0)
                tabs[i] = tabContainer.GetChild(i-1).gameObject;
            
            bookmarks[i] = bookmarkContainer.GetChild(i).GetComponent<RectTransform>();
        }

        // Bookmark 1, the first real tab, is the default selection when the screen opens.
        initButton = bookmarks[1].gameObject;
        exitBut = bookmarks[0];
        exitImage = exitBut.GetComponent<Image>();
    }
    /// <summary>
    /// Limits Update's bumper and cancel handling to while the screen is shown.
    /// </summary>
    bool open;
    public void OpenHelpUI(){
        PauseMenu.instance.OpenSubmenu();
        open = true;
        tabIndex = 0;
        main.SetActive(true);
        // Opens on the first real tab. currentTab is null after a close, so no page-flip sound
        // plays here.
        SwitchTab(tabs[1]);
        Timing.RunCoroutine(SetInitialSelection());

        // The vine stab text matches the player's input setting for that move.
        if(InputControl.instance.vineStabDown) {
            vineStabText.text = "VINE STAB:\nHold down while airborne to perform a vine stab which can bounce off of spiked surfaces, negating damage.";
        } else
        {
            vineStabText.text = "VINE STAB:\nHold attack while airborne to perform a vine stab which can bounce off of spiked surfaces, negating damage.";
        }
    }
    IEnumerator<float> SetInitialSelection()
    {
        // float.NegativeInfinity is what MEC uses to wait for one frame.
        yield return float.NegativeInfinity; //This coroutine doesn't play entirely the first time because of this, so that it only plays when it's focused again

        if (InputControl.instance.UsingGamepad) //this goes off every time a new menu is opened
        {
            InputControl.instance.SetSelection(initButton); //Sets First Tab Button as Current selection
        }
        InputControl.instance.gamepadButton = initButton; //this goes off every time a new menu is opened
    }
    /// <summary>
    /// Clearing currentTab keeps the next open silent; the pause menu then reopens on its options
    /// button.
    /// </summary>
    public void CloseHelpUI() {
        main.SetActive(false);
        currentTab = null;
        open = false;
        PauseMenu.instance.canOpen = true;
        PauseMenu.instance.OpenPause(pauseMenuOptionsButton);
    }

    /// <summary>
    /// Lowers every bookmark, exit included, then raises only exit. The visible tab is left shown.
    /// </summary>
    public void HighlightExit(){
        
        for (int i = 0; i < tabs.Length; i++)
        {
            bookmarks[i].anchoredPosition = new Vector2(bookmarks[i].anchoredPosition.x, 0);
        }
        currentTab = exitBut.gameObject;
        exitBut.anchoredPosition = new Vector2(exitBut.anchoredPosition.x, bookmarkHeightOnSelect);
    }
    /// <summary>
    /// Ignored when the tab is already current. Other tabs are hidden and their bookmarks lowered;
    /// the matching bookmark is raised, its index stored, and it becomes the gamepad button. The
    /// page-flip sound plays only when an inactive tab opens while another tab or exit was current.
    /// </summary>
    public void SwitchTab(GameObject tab){
        if(tab!=currentTab){
            for (int i = 0; i < tabs.Length; i++)
            {
                // Skips index 0, the exit bookmark, which has no tab.
                if(tabs[i]!=null){
                    if(tabs[i]!=tab){
                        tabs[i].SetActive(tabs[i]==tab);
                        bookmarks[i].anchoredPosition = new Vector2(bookmarks[i].anchoredPosition.x, 0);
                    } else {
                        bookmarks[i].anchoredPosition = new Vector2(bookmarks[i].anchoredPosition.x, bookmarkHeightOnSelect);
                        tabIndex = i;
                        InputControl.instance.gamepadButton = bookmarks[i].gameObject;
                    }
                    }
            }
            exitBut.anchoredPosition = new Vector2(exitBut.anchoredPosition.x, 0);
            if(tab.activeInHierarchy==false){
                if(currentTab!=null) Utility.PlayPageFlipSFX();
                tab.SetActive(true);
            }
            currentTab = tab;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (open == true)
        {
            if (Input.GetKeyDown(KeyCode.JoystickButton5) ) //I recommend we leave this in there cause obv we change the numbers for how many tabs we have, plus it's a welcome layer of organization
            {
                // Clamped, so the right bumper stops at the last bookmark and the left at bookmark
                // 0, the exit. Selecting a bookmark switches the tab through HelpUITabs when a
                // gamepad is in use.
                tabIndex = Mathf.Clamp(tabIndex + 1, 0, tabs.Length - 1);
                EventSystem.current.SetSelectedGameObject(bookmarks[tabIndex].gameObject);
            }
            else if (Input.GetKeyDown(KeyCode.JoystickButton4))
            {
                tabIndex = Mathf.Clamp(tabIndex - 1, 0, tabs.Length - 1);
                EventSystem.current.SetSelectedGameObject(bookmarks[tabIndex].gameObject);
            }

            if(Input.GetButtonDown("Cancel"))
                CloseHelpUI();

            // The exit icon follows the active input device every frame.
            exitImage.sprite = InputControl.instance.UsingGamepad ? gamepadCloseSprite : defaultCloseSprite;
        }
    }
}
