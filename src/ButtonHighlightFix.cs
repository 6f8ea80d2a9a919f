/*
 * Clears the EventSystem selection when the pointer leaves this selected object or clicks it, so
 * the button does not stay shown as selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonHighlightFix : MonoBehaviour, IPointerExitHandler, IPointerClickHandler
{
	public void OnPointerExit(PointerEventData eventData)
	{
		if (EventSystem.current.currentSelectedGameObject == gameObject)
		{
			Deselect();
		}
	}

	public void Deselect()
	{
		EventSystem.current.SetSelectedGameObject(null);
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        EventSystem.current.SetSelectedGameObject(null);
    }
}
