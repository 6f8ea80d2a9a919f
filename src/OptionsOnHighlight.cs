/*
 * Moves the single shared selection square behind whichever options control gains gamepad
 * selection, and hides it when that control loses selection. Each instance also lets the gamepad's
 * back button jump to selectOnBack. Only the control currently holding the square reacts, and only
 * when navigation is on, no dropdown is open and no control mapping is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionsOnHighlight : MonoBehaviour, ISelectHandler, IDeselectHandler
{
    [SerializeField] private Transform parent;
    [SerializeField] private GameObject selectOnBack;

    private void Start()
    {
        // If no parent is assigned, the square attaches to this object itself.
        if (parent == null)
            parent = transform;
    }

    public void OnSelect(BaseEventData eventData)
    {
        if (InputControl.instance.UsingGamepad)
        {
            OptionsSelectionSquare.selectionSquare.gameObject.SetActive(true);
            OptionsSelectionSquare.selectionSquare.SetParent(parent);
            // Index 0 makes the square the first child, so it is drawn before, and therefore
            // behind, the control's other children.
            OptionsSelectionSquare.selectionSquare.SetSiblingIndex(0);
            OptionsSelectionSquare.selectionSquare.localPosition = new Vector2(0, 0);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (InputControl.instance.UsingGamepad)
        {
            // Checks ownership first, so deselecting here does not hide a square that another
            // control has already taken.
            if (OptionsSelectionSquare.selectionSquare.parent == parent)
                OptionsSelectionSquare.selectionSquare.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (selectOnBack)
        {
            if (EventSystem.current.sendNavigationEvents)
            {
                if (OptionsMain.openDropdown == null)
                {
                    if (Input.GetKeyDown(KeyCode.JoystickButton1))
                    {
                        if (!ControlMapping.occupied)
                        {
                            if (OptionsSelectionSquare.selectionSquare.parent == parent)
                                InputControl.instance.SetSelection(selectOnBack);
                        }
                    }
                }
            }
        }
    }
}
