/*
 * Plays a UI sound when an interactable button is first hovered or is selected. The mouseOver flag
 * makes repeated enter events without an exit play the sound only once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISoundOnMouse : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler
{
	[SerializeField]
	string soundToPlay = "MouseOver";
	bool mouseOver;
	Button button;

	void Start()
	{
		button = GetComponent<Button>();
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		if (button.interactable && !mouseOver)
		{
			mouseOver = true;
			AudioManager.instance.PlaySoundOneshot(SoundEffects.UI, soundToPlay, false, 1);
		}
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		if (button.interactable && mouseOver)
			mouseOver = false;
	}

	public void OnSelect(BaseEventData eventData)
	{
		// Selecting while not hovered plays the sound but leaves mouseOver unset.
		if (button.interactable && !mouseOver)
			AudioManager.instance.PlaySoundOneshot(SoundEffects.UI, soundToPlay, false, 1);
	}
}
