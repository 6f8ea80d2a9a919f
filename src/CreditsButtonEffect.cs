/*
 * Scales this UI element to 1.2 when the pointer enters and back to its recorded start scale when
 * it leaves, each as a 0.1 second DOTween ease. Any left mouse release clears the EventSystem
 * selection.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class CreditsButtonEffect : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	RectTransform rectTransform;
	bool mousedOver;
	Vector3 startScale;

	void Start () {
		startScale = transform.localScale;
		rectTransform = GetComponent<RectTransform>();
	}

    public void OnPointerEnter(PointerEventData eventData)
    {
		// The flag stops repeated enter or exit events from restarting the same tween.
		if (!mousedOver) {
			mousedOver = true;
			rectTransform.DOScale(new Vector3(1.2f,1.2f,1.2f),0.1f).SetEase(Ease.InOutQuad);
		}
    }

    public void OnPointerExit(PointerEventData eventData)
    {
		if (mousedOver) {
			mousedOver = false;
			rectTransform.DOScale(startScale,0.1f).SetEase(Ease.InOutQuad);
		}        
    }

	void Update () {
		//This is done because the Extended button selects itself which doesn't happen in larger scenes.
		if (Input.GetMouseButtonUp(0)) {
			EventSystem.current.SetSelectedGameObject(null);
		}
	}
}
