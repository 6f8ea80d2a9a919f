/*
 * Plays the title intro. Start hides the logo pieces, nudges the title camera forward and down,
 * and runs ShowTitle. ShowTitle eases the camera back and then grows a star that leaves copies
 * behind it. When the star lands, TitleFlash whites out the screen, ShowLogo reveals the title and
 * sets TitleButtons.introFinished, and DecelerateCameraRotationSpeed slows the spin from 800 to
 * the camera's default and hands control to the player. The static initialFadeCompleted limits the
 * opening fade and its 0.5 s wait to the first load in a run. Trailer mode shows the logo at once
 * over a fade from black.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TitleCard : MonoBehaviour
{
    [SerializeField]
    RectTransform star;
    [SerializeField]
    RectTransform titleText;
    [SerializeField]
    GameObject titleReflection;
    [SerializeField]
    GameObject startText;
    [SerializeField]
    GameObject socialMedia;
    [SerializeField]
    GameObject version;
    [SerializeField]
    GameObject copyright;
    [SerializeField]
    Image whiteScreen;
    [SerializeField]
    Material starMaterial;
    [SerializeField]
    Animator[] birds;

    TitleButtons titleButtons;

    List<GameObject> starDuplicates = new List<GameObject>();

    CanvasScaler canvasScaler;

    float cameraEndSpeed;
    float cameraStartSpeed = 800;
    float rotSpeed;

    bool animating;

    const float referenceRes = 16.0f / 9.0f;

    bool debug;

    bool trailerMode;

    Vector3 cameraStart;

    // Start is called before the first frame update
    void Start()
    {
        canvasScaler = GetComponent<CanvasScaler>();
        whiteScreen.gameObject.SetActive(true);
        version.SetActive(false);
        copyright.SetActive(false);
        socialMedia.SetActive(false);
        titleButtons = GetComponent<TitleButtons>();
        cameraEndSpeed = TitleCamera.instance.defaultSpeed;
        for(int i = 0; i < birds.Length; i++)
        {
            // A random normalized start time keeps the birds' flapping out of step.
            birds[i].Play("Bird", 0, UnityEngine.Random.Range(0.0f, 1.0f));
        }
        if (debug)
        {
            starMaterial.SetFloat("_colorAmount", 0);
            return;
        }
        else
        {
            if (!trailerMode) { starMaterial.SetFloat("_colorAmount", 1); }
        }

        if (!trailerMode)
        {
            titleText.gameObject.SetActive(false);
            titleReflection.SetActive(false);
            startText.SetActive(false);
        }

        cameraStart = TitleCamera.instance.transform.position;
        // The camera starts 2 units forward and 0.5 down. ShowTitle moves it back to cameraStart
        // over 3 s.
        TitleCamera.instance.transform.position += TitleCamera.instance.transform.forward * 2 - Vector3.up * 0.5f;

        // CancelWith ties this coroutine's life to this GameObject.
        Timing.RunCoroutine(ShowTitle().CancelWith(gameObject), Segment.Update);

        if (!initialFadeCompleted)
        {
            initialFadeCompleted = true;
            // Trailer mode fades out from black. Otherwise the overlay fades from its own colour
            // to alpha 0 over 1.25 s after a 0.5 s delay.
            Color transitionToColor = trailerMode ? Color.black : whiteScreen.color;

            if (trailerMode) { whiteScreen.color = Color.black; }
            whiteScreen.DOColor(new Color(transitionToColor.r, transitionToColor.g, transitionToColor.b, 0), 1.25f).SetEase(Ease.OutQuad).SetDelay(0.5f);
            if (trailerMode)
            {
                TrailerMode();
            }
        }
        else
        {
            // After the first load the overlay starts fully transparent, so there is no fade.
            whiteScreen.color = new Color(0, 0, 0, 0);
        }
    }

    private static bool initialFadeCompleted;

    IEnumerator<float> ShowTitle()
    {
        if (!initialFadeCompleted)
            yield return Timing.WaitForSeconds(0.5f);

        TitleCamera.instance.transform.DOMove(cameraStart, 3);

        if (trailerMode) { yield break; }

        // The star's resting scale and position are recorded first. It then starts at zero scale,
        // 100 units lower, and tweens back to them.
        Vector2 startSize = star.localScale;
        Vector2 startPos = star.anchoredPosition;
        star.localScale = Vector2.zero;
        star.anchoredPosition -= Vector2.up * 100;

        AudioManager.instance.PlayMusic("Title");
        // This 3 s wait matches the 3 s camera move, so the star appears once the camera has
        // settled.
        yield return Timing.WaitForSeconds(3.0f);
        animating = true;
        star.gameObject.SetActive(true);
        star.DOScale(startSize, 0.5f).SetEase(Ease.OutQuad);
        star.DOAnchorPos(startPos, 0.5f).SetEase(Ease.OutQuad).OnComplete(TitleFlash);

        // A copy is left every 0.05 s until TitleFlash clears animating, which gives roughly ten
        // copies during the 0.5 s grow.
        while (animating)
        {
            GameObject dupe = Instantiate(star.gameObject, star.transform.parent);
            starDuplicates.Add(dupe);
            yield return Timing.WaitForSeconds(0.05f);
        }
    }

    void TitleFlash()
    {
        animating = false;
        // The overlay snaps to opaque white and then fades out over 0.6 s after a 0.025 s delay.
        whiteScreen.color = new Color(1, 1, 1, 1);
        whiteScreen.DOColor(new Color(1, 1, 1, 0), 0.6f).SetDelay(0.025f);
        ShowLogo();
    }

    void TrailerMode()
    {
        titleText.gameObject.SetActive(true);
        titleReflection.SetActive(true);
        star.gameObject.SetActive(true);
        titleButtons.introFinished = true;
    }

    void ShowLogo()
    {
        // The trail copies are destroyed here, and the list is cleared so the next intro starts
        // empty.
        for(int i = 0; i < starDuplicates.Count; i++)
        {
            Destroy(starDuplicates[i]);
        }
        starDuplicates.Clear();
        starMaterial.SetFloat("_colorAmount", 0);
        titleText.gameObject.SetActive(true);
        titleReflection.SetActive(true);
        startText.SetActive(true);
        version.SetActive(true);
        copyright.SetActive(true);
        socialMedia.SetActive(true);

        titleButtons.introFinished = true;
        Timing.RunCoroutine(DecelerateCameraRotationSpeed().CancelWith(gameObject), Segment.Update);
    }

    IEnumerator<float> DecelerateCameraRotationSpeed()
    {
        // The rotSpeed field is SmoothDamp's velocity, passed by ref, and is separate from the
        // camera's rotSpeed.
        TitleCamera.instance.rotSpeed = cameraStartSpeed;
        rotSpeed = cameraStartSpeed;
        // In MEC, yielding NegativeInfinity waits a single frame.
        yield return float.NegativeInfinity;
        while (TitleCamera.instance.rotSpeed > cameraEndSpeed)
        {
            yield return float.NegativeInfinity;
            TitleCamera.instance.rotSpeed = Mathf.SmoothDamp(TitleCamera.instance.rotSpeed, cameraEndSpeed, ref rotSpeed, 0.5f);
            // SmoothDamp only approaches its target, so the loop stops within 0.3 of it (below
            // 20.3 for the default of 20).
            if (TitleCamera.instance.rotSpeed < cameraEndSpeed + 0.3f) { break; }
        }
        // Fix any discrepancies
        TitleCamera.instance.rotSpeed = cameraEndSpeed;
        // TitleCameraController steers only after this flag is set.
        TitleCamera.instance.controllable = true;
    }

    // Update is called once per frame
    void Update()
    {
        //Get device aspect ratio and check against reference
        float currentAspect = (float)Screen.width / Screen.height - referenceRes;
        // The match is the aspect ratio minus 16/9, clamped to 0–1. 16:9 gives 0 (match width),
        // 21:9 gives about 0.56, and 4:3 clamps to 0.
        canvasScaler.matchWidthOrHeight = Mathf.Clamp(currentAspect, 0, 1);
    }
}
