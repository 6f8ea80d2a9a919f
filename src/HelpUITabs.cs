/*
 * Sits on each bookmark. When a gamepad selects it, it shows its tab through HelpUI, or highlights
 * exit if no tab is assigned.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HelpUITabs : MonoBehaviour, ISelectHandler
{
    HelpUI main;

    [SerializeField] GameObject tabToShowOnSelect;

    void Start()
    {
	    main = FindObjectOfType<HelpUI>();
    }

    public void OnSelect(BaseEventData eventData)
    {
        if(InputControl.instance.UsingGamepad)
        {
            if(tabToShowOnSelect)
            {
                main.SwitchTab(tabToShowOnSelect);
            } else
            {
                main.HighlightExit();
            }
        }
    }
}
