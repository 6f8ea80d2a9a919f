/*
 * Gives hover and selection feedback on title buttons. On enter, whether by pointer or by keyboard
 * or gamepad selection, the button straightens, grows to 1.1 and takes a highlight tint. On exit
 * it goes back to its stored z tilt, scale 1 and its resting colour. Save-file buttons use delete
 * colours in delete mode and skip the animation when their file cannot be selected.
 */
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
    SaveFile saveFile;

    private void OnEnable()
    {
        // Clearing mouseOver on enable stops a button hidden while hovered from ignoring its next
        // enter.
        mouseOver = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        button = GetComponent<Button>();
        // The resting tilt is read once, so exit always rotates back to this angle.
        rotation = transform.rotation.eulerAngles.z;
        saveFile = GetComponent<SaveFile>();
    }

    void KillTween()
    {
        // Killing the running sequence stops a quick enter then exit from leaving two tweens
        // fighting over the same transform.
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
            if (saveFile)
            {
                // In delete mode a save file uses deleteColorHighlight when hovered and
                // deleteColor when not. Otherwise it uses highlightColor or white.
                newColor = mouseOver
                            ? saveFile.deleteModeEnabled ? SaveFile.deleteColorHighlight : highlightColor
                            : saveFile.deleteModeEnabled ? SaveFile.deleteColor : Color.white;
            }
            else
            {
                newColor = mouseOver ? highlightColor : Color.white;
            }
            
            float scaleTo = mouseOver ? 1.1f : 1;
            Vector3 rotateTo = mouseOver ? Vector3.zero : new Vector3(0, 0, rotation);
            currentSequence = DOTween.Sequence();
            currentSequence.Join(transform.DOLocalRotate(rotateTo, mouseOverAnimationTime));
            currentSequence.Join(transform.DOScale(scaleTo, mouseOverAnimationTime));
            currentSequence.Join(image.DOColor(newColor, mouseOverAnimationTime));
        }
    }

    public void OnPointerEnter(PointerEventData pointerEventData = null)
    {
        if (mouseOver == false)
        {
            mouseOver = true;
            // mouseOver is updated even when the file can't be selected, so enter and exit stay
            // paired while only the animation is skipped.
            if (!saveFile || (saveFile && saveFile.canSelectFile))
                OnMouseEvent();
        }
    }

    public void OnPointerExit(PointerEventData pointerEventData = null)
    {
        if (mouseOver == true)
        {
            mouseOver = false;
            if (!saveFile || (saveFile && saveFile.canSelectFile))
                OnMouseEvent();
        }
    }
    
    public void OnSelect(BaseEventData eventData)
    {
        // Selection reuses the pointer path, so gamepad focus looks the same as a mouse hover.
        OnPointerEnter();
    }
    
    public void OnDeselect(BaseEventData eventData)
    {
        OnPointerExit();
    }
}
