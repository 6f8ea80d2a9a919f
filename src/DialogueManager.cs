/*
 * Runs the single on-screen dialogue box. ShowDialogue takes lines, optional response strings and
 * an optional callback, locks player input, pauses enemies, hides the listed UI objects and starts
 * an opening tween. When that tween finishes, ProgressDialogue starts a typewriter coroutine for
 * the current line. Confirm presses read in Update either skip the typing to the full line or
 * advance to the next one. After the last line, DialogueEnded builds response buttons or closes
 * the box, and CloseDialogue fires the callback, restores input and UI, and plays the closing
 * tween. The animating flag blocks confirm input while either tween runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MEC;
using DG.Tweening;
using System;

public class DialogueManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so other scripts can reach the manager only after that Start has run.
    /// </summary>
    public static DialogueManager instance;

    /// <summary>
    /// True while a gamepad trigger that already confirmed is still held. It stops the analog
    /// trigger from counting as a fresh press every frame until both triggers read zero again in
    /// Update.
    /// </summary>
    [HideInInspector]
    public bool gamepadAxis;

    [HideInInspector] public bool dialogueInUse;
    [HideInInspector] public bool dialogueFrameHidden;
    [HideInInspector] public bool textTypingPlaying;
    [HideInInspector] public bool inputDisabled;

    /// <summary>
    /// Callback given to ShowDialogue; it is invoked first thing in CloseDialogue and may be null.
    /// </summary>
    Action actionToFire;

    /// <summary>
    /// A long pause follows one of these only if the next character is not also one, so "?!" or
    /// "..." pause once, after the last mark.
    /// </summary>
    string[] sentenceEndingPunctuations = new string[] { ".", "?", "!" };

    /// <summary>
    /// Seconds to wait after a comma (short) or a sentence end (long); the typing sound is stopped
    /// during the wait.
    /// </summary>
    float shortPause = 0.08f;
    float longPause = 0.15f;

    [SerializeField] GameObject[] objectsToHideOnEnabled;
    [SerializeField] Text textField;
    [SerializeField] Text responseText;
    [SerializeField] SpriteRenderer dialogueFinishedArrow;
    [SerializeField] RectTransform dialogueBackground;
    [SerializeField] SpriteRenderer speakerArrowInner;
    [SerializeField] SpriteRenderer speakerArrowOuter;

    Image dialogueFrame;
    GameObject responseFrame;
    RectTransform arrowRectTrans, mainRectTrans, speakerArrowRectTrans;

    /// <summary>
    /// typingText marks a running typewriter coroutine that a confirm press cuts short.
    /// showedResponses keeps the response buttons from being built twice.
    /// </summary>
    bool showedDialogue, showedResponses, typingText, cancelledTyping, animating;
    string[] toSay, responsesToShow;
    /// <summary>
    /// Clones of the first response row made in DialogueEnded. They are destroyed and the frame
    /// height is reset on close, or when a response leads to new dialogue.
    /// </summary>
    List<GameObject> responsesToDelete = new List<GameObject>();

    /// <summary>
    /// Index into toSay of the line to type next. TextFinishedWriting increments it; it goes back
    /// to 0 on close or when a response switches dialogue.
    /// </summary>
    int currentDialogueNum;

    float dialogueArrowStartY;

    /// <summary>
    /// Kept so ProgressDialogue can stop this exact coroutine when the player skips typing.
    /// </summary>
    IEnumerator typingCoroutine;

    RectTransform responseFrameRectTransform;
    /// <summary>
    /// Height of the response frame with one row. Each extra response adds this much again.
    /// </summary>
    float responseFrameSize;

    float animationDuration = 0.25f;

    /// <summary>
    /// Characters revealed per second. cText grows by Time.deltaTime * 35, which is about 0.58
    /// characters per frame at 60 fps.
    /// </summary>
    float textSpeed = 35f;

    /// <summary>
    /// Lookups depend on the hierarchy: the dialogue frame Image is the text field's parent, and
    /// the response frame is the response text's parent.
    /// </summary>
    private void Start()
    {
        instance = this;

        dialogueFrame = textField.transform.parent.GetComponent<Image>();
        mainRectTrans = dialogueFrame.GetComponent<RectTransform>();
        speakerArrowRectTrans = speakerArrowInner.GetComponent<RectTransform>();

        responseFrame = responseText.transform.parent.gameObject;
        responseFrameRectTransform = responseFrame.GetComponent<RectTransform>();
        // Read before any responses are added, so this is the one-row height.
        responseFrameSize = responseFrameRectTransform.rect.height;

        arrowRectTrans = dialogueFinishedArrow.GetComponent<RectTransform>();
        dialogueFinishedArrow.enabled = false;
        // Base height that the bobbing arrow in Update oscillates around.
        dialogueArrowStartY = arrowRectTrans.localPosition.y;

        defaultPosition = dialogueBackground.anchoredPosition;
        // Default position and scale of the background are recorded so the open and close tweens
        // can animate relative to them.
        defaultSize = dialogueBackground.transform.localScale;

        backgroundImg = dialogueBackground.GetComponent<SpriteRenderer>();

        easeIn = Ease.OutQuad;
        easeOut = Ease.OutQuad;

        ResetDialogue();
    }

    void SetUIEnable(bool enable = true) {
        foreach (GameObject obj in objectsToHideOnEnabled)
        {
            obj.SetActive(enable);
        }
    }

    void Update()
    {
        // Nothing runs, not even the arrow bob, until a PlayerInput instance exists, because the
        // key bindings come from it.
        if(PlayerInput.instance == null)
        {
            return;
        }

        // Releasing both triggers re-arms trigger confirmation.
        if (gamepadAxis && Input.GetAxisRaw("GamepadLT") == 0 && Input.GetAxisRaw("GamepadRT") == 0)
        {
            gamepadAxis = false;
        }

        if (dialogueInUse)
        {
            // Confirm is any interact or jump binding, or Return. A trigger also confirms when the
            // gamepad interact binding is JoystickButton9 (read from the GamepadLT axis) or
            // JoystickButton10 (read from GamepadRT), gated by gamepadAxis so a held trigger
            // counts once.
            if (Input.GetKeyDown(PlayerInput.instance.keyboardControls.interact) || Input.GetKeyDown(PlayerInput.instance.gamepadControls.interact) ||
                Input.GetKeyDown(PlayerInput.instance.gamepadControls.jump) || Input.GetKeyDown(PlayerInput.instance.keyboardControls.jump) ||
                Input.GetKeyDown(KeyCode.Return) ||
                (PlayerInput.instance.gamepadControls.interact == KeyCode.JoystickButton9 && Input.GetAxisRaw("GamepadLT") != 0 && !gamepadAxis) ||
                (PlayerInput.instance.gamepadControls.interact == KeyCode.JoystickButton10 && Input.GetAxisRaw("GamepadRT") != 0 && !gamepadAxis))
            {
                // Presses during the open or close tween are ignored entirely.
                if(!animating)
                {
                    // toSay is null before the first ShowDialogue. The frame check keeps presses
                    // from doing anything once the box is hidden.
                    if(toSay!=null && toSay.Length > 0 && !showedDialogue && dialogueFrame.gameObject.activeInHierarchy)
                    {
                        ProgressDialogue();
                    }
                    showedDialogue = false;
                }
            }
        }

        //Arrow Animation

        if(dialogueFinishedArrow.enabled == true)
        {
            // Bobs the arrow 0.05 units around its start height, one full cycle about every 0.63
            // seconds (2π/10).
            float yPos = dialogueArrowStartY + Mathf.Sin(Time.time * 10f) * 0.05f;
            arrowRectTrans.localPosition = new Vector3(arrowRectTrans.localPosition.x, yPos);
        }
    }

    /// <summary>
    /// Reveals text by growing the float cText and showing the first floor(cText) characters. When
    /// it reaches the end it calls TextFinishedWriting, which also sets the full line.
    /// </summary>
    IEnumerator TypewriterEffectText(string text)
    {
        typingText = true;
        AudioManager.instance.PlaySound(SoundEffects.UI, "DialogueText",false, 0, 1);
        float cText = 0;
        bool skipPause = false;
        while (cText < text.Length)
        {
            textTypingPlaying = true;
            // offset is how many characters are shown; letter is the last one shown, or empty when
            // none are.
            int offset = Mathf.FloorToInt(cText);
            string letter = offset-1>=0 ? text.Substring(offset-1, 1) : "";

            textField.text = text.Substring(0, offset);

            // Stops once the whole string is visible, with no pause after its final character.
            if (offset == text.Length) break;

            // An open color tag without its closing tag would break rich text, so a temporary
            // </color> is appended to the partial string. For example, "a <color=red>bc" displays
            // as "a <color=red>bc</color>".
            if(textField.text.Contains("<color") && !textField.text.Contains("</color"))
            {
                textField.text += "</color>";
            }

            // Entering a tag. From here each iteration advances one character without yielding, so
            // a half-written tag is never rendered.
            if(letter.Contains("<"))
            {
                skipPause = true;
            }
            
            if(skipPause == false)
            {
                // The character about to appear; it lets runs like "?!" pause only after the last
                // mark.
                string nextLetter = offset>0 ? text.Substring(offset, 1) : "";

                if (letter == ",")
                {
                    AudioManager.instance.StopSound(SoundEffects.UI, "DialogueText");
                    textTypingPlaying = false;
                    yield return new WaitForSeconds(shortPause);
                    AudioManager.instance.PlaySound(SoundEffects.UI, "DialogueText", false, 0, 1);
                }
                else if (System.Array.Exists(sentenceEndingPunctuations, element => element == letter) && !(System.Array.Exists(sentenceEndingPunctuations, element => element == nextLetter)))
                {
                    AudioManager.instance.StopSound(SoundEffects.UI, "DialogueText");
                    textTypingPlaying = false;
                    yield return new WaitForSeconds(longPause);
                    AudioManager.instance.PlaySound(SoundEffects.UI, "DialogueText", false, 0, 1);
                }
                else
                {
                    yield return null;
                }
                // The advance depends on frame rate, so after a pause the next step uses the
                // deltaTime of the frame on which the wait ended.
                cText += Time.deltaTime * textSpeed;
            } else {
                //If skip pause is true, skip all the letters between < and >
                cText = Mathf.FloorToInt(cText)+1;
                // Once the character just passed is '>', one extra step is added and normal typing
                // resumes. For "Hi <b>x", cText goes 4, 5, 6; text[5] is '>', so cText becomes 7
                // and the next pass shows "Hi <b>x".
                offset = Mathf.FloorToInt(cText);
                if(text.Substring(offset-1,1)==">")
                {
                    cText++;
                    skipPause = false;
                }
            }
        }
        textTypingPlaying = false;
        TextFinishedWriting();
    }
    /// <summary>
    /// Reached from the last line when there are no responses, or from a response button with no
    /// target. The callback runs before input, enemies and hidden UI are restored and the closing
    /// tween starts.
    /// </summary>
    void CloseDialogue()
    {
        actionToFire?.Invoke();

        currentDialogueNum = 0;

        if(Interact.instance)
        {
            Interact.instance.DialogueEnd();
        }   
        // Input is re-enabled only while inputDisabled is false, so other code can keep the player
        // frozen after the dialogue.
        if(!inputDisabled) PlayerInput.instance.EnableInput();    
        if(EnemyManager.instance) EnemyManager.instance.pauseEnemies = false;
        SetUIEnable(true);

        AudioManager.instance.PlaySound(SoundEffects.UI, "DialogueClose", false, 0f, 1f);

        dialogueInUse = false;

        foreach (GameObject obj in responsesToDelete)
        {
            Destroy(obj);
        }
        responsesToDelete.Clear();
        responseFrameRectTransform.sizeDelta = new Vector2(responseFrameRectTransform.sizeDelta.x, responseFrameSize);
        showedResponses = false;
        responseFrame.SetActive(false);

        // CancelWith ties the coroutine's lifetime to this GameObject.
        Timing.RunCoroutine(CloseDialogueAnimation().CancelWith(this.gameObject));
    }
    /// <summary>
    /// Removes the extra response rows and shrinks the frame back to one row, then asks Interact to
    /// start the numbered dialogue. dialogueInUse is left true, so the box stays open.
    /// </summary>
    void ActivateNewDialogueFromResponse(int responseNum, Button button)
    {
        foreach (GameObject obj in responsesToDelete)
        {
            Destroy(obj);
        }

        responsesToDelete.Clear();
        responseFrameRectTransform.sizeDelta = new Vector2(responseFrameRectTransform.sizeDelta.x, responseFrameSize);
        // Clears the clicked button's listener; for the first response this is the reused template
        // button.
        button.onClick.RemoveAllListeners();

        currentDialogueNum = 0;

        showedResponses = false;
        responseFrame.SetActive(false);
        Interact.instance.ShowDialogueFromResponse(responseNum);
    }
    /// <summary>
    /// With responses, builds one button per string. The first reuses the responseText template and
    /// the rest are cloned under the response frame, each growing the frame by one row height.
    /// Without responses, the box closes.
    /// </summary>
    void DialogueEnded()
    {
        if(responsesToShow!=null)
        {
            if(!showedResponses)
            {
                showedResponses = true;
                for (int i = 0; i < responsesToShow.Length; i++)
                {
                    Button button;

                    int dialogueToRespondWith = -1;

                    string response = responsesToShow[i];
                    // A response may end in a target such as " [3]". The single digit before ']'
                    // is parsed and the last four characters are cut, so "Yes [3]" shows " Yes"
                    // and opens dialogue 3. Without the tag, the value stays -1 and the button
                    // closes the box.
                    if(response.EndsWith("]"))
                    {
                        int.TryParse(response.Substring(response.Length-2,1), out dialogueToRespondWith);
                        response = response.Substring(0, response.Length - 4);
                    }
                    if(i==0)
                    {
                        button = responseText.GetComponent<Button>();
                        responseText.text = " " + response;
                    } else {
                        GameObject newResponseText = Instantiate(responseText.gameObject, responseFrame.transform);
                        newResponseText.GetComponent<Text>().text = " " + response;
                        responseFrameRectTransform.sizeDelta += new Vector2(0, responseFrameSize);
                        button = newResponseText.GetComponent<Button>();
                        
                        responsesToDelete.Add(newResponseText.gameObject);
                    }

                    button.onClick.RemoveAllListeners();
                    // The delegate captures the loop-local dialogueToRespondWith and button, so
                    // each button keeps its own target.
                    if(dialogueToRespondWith<0) button.onClick.AddListener(CloseDialogue);
                        else button.onClick.AddListener(delegate{ActivateNewDialogueFromResponse(dialogueToRespondWith, button);});
                }
                responseFrame.SetActive(true);
            }
        } else {
            CloseDialogue();
        }
    }
    IEnumerator UpdateCanvas()//Fix to canvas not updating. Unity has really buggy UI stuff
    {
        yield return new WaitForSeconds(0.1f );
        dialogueFinishedArrow.enabled = true;

        dialogueFinishedArrow.gameObject.transform.position = dialogueFinishedArrow.gameObject.transform.position;
    }
    /// <summary>
    /// Runs both when typing completes and when it is skipped. It sets the full line, so a skipped
    /// line appears whole, then moves the index on. After the last line, responses appear at once;
    /// without them, the next confirm reaches DialogueEnded through ProgressDialogue and closes the
    /// box.
    /// </summary>
    void TextFinishedWriting()
    {
        textField.text = toSay[currentDialogueNum];
        currentDialogueNum++;

        typingText = false;
        showedDialogue = false;
        textTypingPlaying = false;
        dialogueFinishedArrow.enabled = true;
        AudioManager.instance.StopSound(SoundEffects.UI, "DialogueText");

        if(currentDialogueNum >= toSay.Length)
        {
            if(responsesToShow != null)
            {
                DialogueEnded();
            }
        }
    }
    /// <summary>
    /// Hides the finished arrow until the new line is fully written.
    /// </summary>
    void TypeText()
    {
        dialogueFinishedArrow.enabled = false;
        typingCoroutine = TypewriterEffectText(toSay[currentDialogueNum]);
        StartCoroutine(typingCoroutine);
    }
    void ProgressDialogue()
    {
        // Records whether a trigger is still held, so the same trigger press does not confirm
        // again on the next frame.
        gamepadAxis = !(Input.GetAxisRaw("GamepadLT")==0 && Input.GetAxisRaw("GamepadRT")==0);
        // Example with three lines: at index 3 and not typing, 3+1 > 3, so the dialogue ends. At
        // index 2, the last line is typed.
        if (!(currentDialogueNum+1 > toSay.Length) || typingText)
        {
            if(typingText)
            {
                StopCoroutine(typingCoroutine);
                TextFinishedWriting();
            } else {
                if(!showedResponses)
                {
                    // When the next line is the last and responses exist, that line is typed, and
                    // TextFinishedWriting shows the responses as soon as it finishes.
                    bool lastDialogueAndHasResponses = (currentDialogueNum+1 >= toSay.Length && responsesToShow!=null);

                    if((currentDialogueNum >= toSay.Length || lastDialogueAndHasResponses))
                    {
                        if(lastDialogueAndHasResponses) TypeText();
                        return;
                    } else {
                        TypeText();
                    }
                }
            }
        } else {
            DialogueEnded();
        }
    }
    /// <summary>
    /// Starts the background 100 units below its default position at zero scale. Over
    /// animationDuration it fades the background and both speaker arrows to opaque white while
    /// moving and scaling back, then shows the text and types the first line.
    /// </summary>
    IEnumerator<float> OpenDialogueAnimation(){
        dialogueFrameHidden = false;
        animating = true;

        textField.gameObject.SetActive(false);
        dialogueFinishedArrow.gameObject.SetActive(false);
        
        Vector2 pos = defaultPosition;
        Vector2 scale = defaultSize;

        dialogueBackground.anchoredPosition = pos - new Vector2(0f,100);
        dialogueBackground.transform.localScale = new Vector2(0f,0f);

        // Alpha is reset to 0 only when fully opaque, so reopening during a close fade continues
        // from the current alpha.
        if(backgroundImg.color.a==1)
        {
            backgroundImg.color = new Color(1f,1f,1f, 0);
        }
        speakerArrowInner.color = backgroundImg.color;
        speakerArrowOuter.color = backgroundImg.color;

        
        backgroundImg.DOColor(new Color(1f,1f,1f,1),animationDuration).SetEase(easeIn);
        speakerArrowInner.DOColor(new Color(1f,1f,1f,1),animationDuration).SetEase(easeIn);
        speakerArrowOuter.DOColor(new Color(1f,1f,1f,1),animationDuration).SetEase(easeIn);
        dialogueBackground.DOAnchorPos(pos,animationDuration).SetEase(easeIn);
        
        // Waits only on the scale tween; the other tweens share its duration and ease.
        yield return Timing.WaitUntilDone(dialogueBackground.DOScale(scale,animationDuration).SetEase(easeIn).WaitForCompletion(true));

        textField.gameObject.SetActive(true);
        dialogueFinishedArrow.gameObject.SetActive(true);

        // The first line is typed only here, after the frame is fully open.
        ProgressDialogue();

        animating = false;
    }
    /// <summary>
    /// Shrinks to 0.05 scale, drops 100 units and fades out. The frame is deactivated and reset
    /// only if no new dialogue started during the tween; otherwise the opening dialogue keeps it.
    /// </summary>
    IEnumerator<float> CloseDialogueAnimation(){
        animating = true;

        textField.gameObject.SetActive(false);
        dialogueFinishedArrow.gameObject.SetActive(false);
        
        Vector2 pos = defaultPosition - new Vector2(0f,100);
        Vector2 scale = new Vector2(0.05f,0.05f);

        backgroundImg.DOColor(new Color(1f,1f,1f,0),animationDuration).SetEase(easeOut);
        speakerArrowInner.DOColor(new Color(1f,1f,1f,0),animationDuration).SetEase(easeOut);
        speakerArrowOuter.DOColor(new Color(1f,1f,1f,0),animationDuration).SetEase(easeOut);
        dialogueBackground.DOAnchorPos(pos,animationDuration).SetEase(easeOut);
        
        yield return Timing.WaitUntilDone(dialogueBackground.DOScale(scale,animationDuration).SetEase(easeOut).WaitForCompletion(true));

        if(dialogueInUse==false)
        {
            animating = false;
            dialogueFrameHidden = true;
            dialogueFrame.gameObject.SetActive(false);
            ResetDialogue();
        }
    }
    /// <summary>
    /// Recentres the box horizontally and hides the speaker arrow until SetArrowPosition shows it
    /// again.
    /// </summary>
    void ResetDialogue(){
        mainRectTrans.anchoredPosition = new Vector2(0,mainRectTrans.anchoredPosition.y);
        speakerArrowInner.gameObject.SetActive(false);
    }
    /// <summary>
    /// Turns a world x position into the screen offset from centre, minus six times the box's
    /// anchored x, divided by 250 and clamped to -5..5. Height rises from -1.8 at centre to -0.8 at
    /// either limit. Both values are rounded to one decimal, and the arrow flips when x is
    /// negative. Example: on a 1920-wide screen with the box at x 0, screen x 1460 gives
    /// (1460-960)/250 = 2 and y = -2 + 0.4 + 0.2 = -1.4.
    /// </summary>
    public void SetArrowPosition(float xPosition) {

        double arrowXPos = Mathf.Clamp((Camera.main.WorldToScreenPoint(new Vector3(xPosition, 0, 0)).x - (Screen.width * .5f) - (mainRectTrans.anchoredPosition.x * 6)) / 250, -5, 5);

        double arrowYPos = -2 + (Mathf.Abs((float)arrowXPos) / 5d) + 0.2;

        arrowXPos = Math.Round(arrowXPos,1);
        arrowYPos = Math.Round(arrowYPos,1);

        speakerArrowInner.flipX = (arrowXPos < 0);
        speakerArrowOuter.flipX = (arrowXPos < 0);

        speakerArrowInner.gameObject.SetActive(true);
        speakerArrowRectTrans.anchoredPosition = new Vector2((float)arrowXPos,(float)arrowYPos);
    
    }

    Vector2 defaultPosition, defaultSize;

    /// <summary>
    /// Moves only the box's x; ResetDialogue puts it back to 0 after a close.
    /// </summary>
    public void SetDialoguePosition(float xPosition) {
        mainRectTrans.anchoredPosition = new Vector2(xPosition, mainRectTrans.anchoredPosition.y);
    }

    SpriteRenderer backgroundImg;

    Ease easeIn, easeOut;

    /// <summary>
    /// Needs Start to have run and PlayerInput.instance to be set, since both are used directly.
    /// With null responses the box closes after the last line. Lines are stored here but only typed
    /// once OpenDialogueAnimation finishes.
    /// </summary>
    public void ShowDialogue(string[] dialogueToShow, string[] responses = null, Action action = null){
        dialogueInUse = true;

        AudioManager.instance.PlaySound(SoundEffects.UI, "DialogueOpen", false, 0, 1);

        SetUIEnable(false);

        PlayerInput.instance.DisableInput(Vector2.zero);
        if(EnemyManager.instance) EnemyManager.instance.pauseEnemies = true;

        actionToFire = action;

        // A trigger already held when dialogue opens must be released before it counts as a
        // confirm.
        gamepadAxis = !(Input.GetAxisRaw("GamepadLT")==0 && Input.GetAxisRaw("GamepadRT")==0);

        if(Input.GetKey(PlayerInput.instance.keyboardControls.interact) || Input.GetKey(PlayerInput.instance.gamepadControls.interact))
            showedDialogue = false;

        responsesToShow = responses;

        toSay = dialogueToShow;
        dialogueFrame.gameObject.SetActive(true);
        Timing.RunCoroutine(OpenDialogueAnimation().CancelWith(this.gameObject));
    }
}
