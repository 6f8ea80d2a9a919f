/*
 * Shows a single shared tooltip under whichever options tab the pointer enters or the gamepad
 * selects, taking its text and width from this tab's fields. The tooltip is reparented to the tab,
 * so OnDeselect hides it only while this tab still owns it. Selecting a tab that has
 * tabToShowOnSelect also passes that tab to the parent OptionTabs. All of this is suppressed while
 * ControlMapping.occupied is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionsTabTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    public Transform tooltip;

    [SerializeField] private string displayText;
    [SerializeField] private float tooltipWidth;
    [SerializeField] private GameObject tabToShowOnSelect;

    private OptionTabs optionTab;
    private Button button;
    private RectTransform tooltipRect;
    private Text tooltipText;

    private void Start()
    {
        tooltipRect = tooltip.gameObject.GetComponent<RectTransform>();
        tooltipText = tooltip.GetComponentInChildren<Text>(true);

        tooltip.gameObject.SetActive(false);

        button = GetComponent<Button>();
        optionTab = GetComponentInParent<OptionTabs>();
    }

    private void ShowTooltip()
    {
        if (!ControlMapping.occupied)
        {
            tooltip.SetParent(transform);
            // Centers the tooltip horizontally on the tab while keeping its vertical offset.
            tooltip.localPosition = new Vector2(0, tooltip.localPosition.y);

            tooltipRect.sizeDelta = new Vector2(tooltipWidth, tooltipRect.sizeDelta.y);
            tooltipText.text = displayText;
            tooltip.gameObject.SetActive(true);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ShowTooltip();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
        // Clearing the event system selection also deselects any control the gamepad had selected.
        EventSystem.current.SetSelectedGameObject(null);
    }

    public void OnSelect(BaseEventData eventData)
    {
        ShowTooltip();

        if (tabToShowOnSelect)
            optionTab.OnGamepadSelect(tabToShowOnSelect);
    }

    public void OnDeselect(BaseEventData eventData)
    {
        if (tooltip.parent == transform)
            tooltip.gameObject.SetActive(false);
    }

    private void Update()
    {
        // Re-evaluated every frame, so the tab button stops reacting for exactly as long as a
        // mapping is in progress.
        button.enabled = !ControlMapping.occupied;
    }
}
