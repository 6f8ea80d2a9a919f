/*
 * Records the open dropdown in the shared OptionsMain.openDropdown and clears the UI selection
 * when it closes under mouse control. Each close handler clears the shared field only while it
 * still points at this dropdown, so a dropdown opened in between stays recorded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionsDropdownGeneric : MonoBehaviour
{
    private Dropdown dropdown;

    private void Start()
    {
        dropdown = GetComponent<Dropdown>();
    }

    public void OnDropdownOpen()
    {
        OptionsMain.openDropdown = dropdown;
    }

    private IEnumerator _OnCloseCursor()
    {
        // Waits until the end of the frame, so the selection is cleared after the rest of that
        // frame's UI work.
        yield return new WaitForEndOfFrame();
        if (!InputControl.instance.UsingGamepad)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void OnDropdownClose()
    {
        if (OptionsMain.openDropdown == dropdown)
        {
            OptionsMain.openDropdown = null;
        }

        // The alreadySelecting check avoids calling SetSelectedGameObject while the EventSystem is
        // already in the middle of a selection change.
        if (!InputControl.instance.UsingGamepad && !EventSystem.current.alreadySelecting)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public void OnDropdownCloseCursor()
    {
        if (!InputControl.instance.UsingGamepad)
        {
            if (OptionsMain.openDropdown == dropdown)
            {
                OptionsMain.openDropdown = null;
            }

            StartCoroutine(_OnCloseCursor());
        }
    }
}
