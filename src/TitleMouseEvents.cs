using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

public class TitleMouseEvents : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [HideInInspector]
    public bool mouseOver;
    [HideInInspector]
    public float rotation;

    Sequence currentSequence;

    Color highlightColor = new Color(227f / 255f, 1, 1);
    const float mouseOverAnimationTime = 0.1f;

    Image image;
    Button button;
    SaveFile main;

    private void OnEnable()
    {
        mouseOver = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        rotation = transform.rotation.eulerAngles.z;
        main = GetComponent<SaveFile>();
    }

    void KillTween()
    {
        if (currentSequence != null)
        {
            currentSequence.Kill();
        }
    }

    public void OnMouseEvent()
    {
        if (button.interactable)
        {
            KillTween();
            Color newColor;
            if (main)
            {
                newColor = mouseOver
                            ? main.deleteModeEnabled ? SaveFile.deleteColorHighlight : highlightColor
                            : main.deleteModeEnabled ? SaveFile.deleteColor : Color.white;
            }
            else
            {
                newColor = mouseOver ? highlightColor : Color.white;
            }
            
            float rotateTo = mouseOver ? 1.1f : 1;
            Vector3 rotateFrom = mouseOver ? Vector3.zero : new Vector3(0, 0, rotation);
            currentSequence = DOTween.Sequence();
            currentSequence.Join(transform.DOLocalRotate(rotateFrom, mouseOverAnimationTime));
            currentSequence.Join(transform.DOScale(rotateTo, mouseOverAnimationTime));
            currentSequence.Join(image.DOColor(newColor, mouseOverAnimationTime));
        }
    }

    public void OnPointerEnter(PointerEventData pointerEventData = null)
    {
        if (mouseOver == false)
        {
            mouseOver = true;
            if (!main || (main && main.canSelectFile))
                OnMouseEvent();
        }
    }

    public void OnPointerExit(PointerEventData pointerEventData = null)
    {
        if (mouseOver == true)
        {
            mouseOver = false;
            if (!main || (main && main.canSelectFile))
                OnMouseEvent();
        }
    }
    
    public void OnSelect(BaseEventData eventData)
    {
        OnPointerEnter();
    }
    
    public void OnDeselect(BaseEventData eventData)
    {
        OnPointerExit();
    }
}
