/*
 * Shows one options section at a time and handles tab switching for both mouse and gamepad. Start
 * hides every section and shows the default one, and SwitchTab and OpenOptions then swap the
 * single active object held in currentTab. With a gamepad, selecting a tab shows its section, and
 * the shoulder buttons move the selection along the tabs array. The position comes from an index
 * read back from the selected object's name. Tab switching and shoulder cycling are skipped while
 * a key rebind holds ControlMapping.occupied.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OptionTabs : MonoBehaviour
{
    [SerializeField] private GameObject defaultTab;
    [SerializeField] private GameObject[] sections;
    [SerializeField] private GameObject[] tabs;
    [SerializeField] private GameObject keyboardControlsTab;
    [SerializeField] private GameObject gamepadControlsTab;
    [SerializeField] private GameObject thisTab;

    private GameObject currentTab;
    private int nTab; // Numerical value of each tab, used for shoulder button navigation between tabs

    /// <summary>
    /// Set when a gamepad selection opened a tab, so Update can fall back to the default tab once
    /// input leaves the gamepad.
    /// </summary>
    private bool usingGamepad;

    private void Start()
    {
        for (int i = 0; i < sections.Length; i++)
        {
            sections[i].SetActive(false);
        }

        defaultTab.SetActive(true);
        currentTab = defaultTab;
        nTab = 0;
    }

    /// <summary>
    /// An unknown name, or no selection, leaves nTab unchanged. These numbers must match the order
    /// of the tabs array.
    /// </summary>
    private void GetTabIndex()
    {
        GameObject current = EventSystem.current.currentSelectedGameObject;
        if (current)
        {
            if (current.name == "GeneralTab")
            {
                nTab = 0;
            }
            else if (current.name == "AudioTab")
            {
                nTab = 1;
            }
            else if (current.name == "ControlsTab")
            {
                nTab = 2;
            }
            else if (current.name == "VideoTab")
            {
                nTab = 3;
            }
            else if (current.name == "ExitAndSaveTab")
            {
                nTab = 4;
            }
        }
    }

    public void SwitchTab(GameObject tabToEnable)
    {
        if (tabToEnable != null && !ControlMapping.occupied)
        {
            if (currentTab)
            {
                currentTab.SetActive(false);
            }
            tabToEnable.SetActive(true);
            currentTab = tabToEnable;

            // Without a gamepad the UI selection is cleared; with one, the selection is kept so
            // navigation can continue.
            if (!InputControl.instance.UsingGamepad)
            {
                EventSystem.current.SetSelectedGameObject(null);
            }
        }
    }
    public void SetGamepadSelection(GameObject selection)
    {
        if (InputControl.instance.UsingGamepad)
        {
            InputControl.instance.SetSelection(selection);
        }
    }

    /// <summary>
    /// Opens the controls section that matches the current device, and OnGamepadSelect sends the
    /// "Controls" tab here. Unlike SwitchTab, it doesn't check ControlMapping.occupied.
    /// </summary>
    public void OpenOptions()
    {
        if (currentTab)
        {
            currentTab.SetActive(false);
        }

        if (InputControl.instance.UsingGamepad)
        {
            gamepadControlsTab.SetActive(true);
            currentTab = gamepadControlsTab;
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(null);
            keyboardControlsTab.SetActive(true);
            currentTab = keyboardControlsTab;
        }
    }

    public void OnGamepadSelect(GameObject tabToShowOnSelect)
    {
        if (InputControl.instance.UsingGamepad)
        {
            usingGamepad = true;
            if (tabToShowOnSelect.name == "Controls")
            {
                OpenOptions();
            }
            else
            {
                SwitchTab(tabToShowOnSelect);
            }
        }
    }

    private void Update()
    {
        if (!InputControl.instance.UsingGamepad && usingGamepad)
        {
            usingGamepad = false;
            SwitchTab(defaultTab);
        }

        if (!ControlMapping.occupied)
        {
            GetTabIndex();
            
            // JoystickButton5 moves right and JoystickButton4 moves left, stopping at either end.
            // For example, at nTab 4 with five tabs, 4 + 1 is not below 5, so nothing moves.
            if (Input.GetKeyDown(KeyCode.JoystickButton5))
            {
                if (nTab + 1 < tabs.Length)
                {
                    nTab++;
                    EventSystem.current.SetSelectedGameObject(tabs[nTab]);
                }
            }
            else if (Input.GetKeyDown(KeyCode.JoystickButton4))
            {
                if (nTab - 1 >= 0)
                {
                    nTab--;
                    EventSystem.current.SetSelectedGameObject(tabs[nTab]);
                }
            }
        }
    }
}
