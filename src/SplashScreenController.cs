/*
 * Plays the animated logo intro and then loads the title scene. Start records where the two halves
 * and the circle belong, moves them off screen and picks the rare alternate variant. DoAnimation
 * then flies the halves in, starts the sound and drops the circle, and the circle's landing
 * triggers BounceDown. BounceDown starts FinalRotate, which spins the 3D model, lifts the pieces,
 * fades in the name and finally fades to black. The coroutines and tweens share the transforms and
 * the altStartup flag, and the coroutines are tied to this object so they stop if it is destroyed.
 */
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashScreenController : MonoBehaviour
{
    [SerializeField]
	private Transform shine;

    [SerializeField]
    private Transform piece1;

    [SerializeField]
    private Transform piece2;

    [SerializeField]
    private Transform full;

    [SerializeField]
    private Transform circle;

    [SerializeField]
    private Transform model3D;

    [SerializeField]
    private SpriteRenderer lantatecGamesText;

    [SerializeField]
    private SpriteRenderer fade;
    
    [SerializeField]
    private Sprite aaa;
    
    private SpriteRenderer fullSprite;
    
    private SpriteRenderer circleSprite;

    private Vector3 piece1Pos;

    private Vector3 piece2Pos;

    private Vector3 circlePos;

    /// <summary>
    /// Chosen once in Start; PlaySound reads it later to pick which sound to play.
    /// </summary>
    private bool altStartup;

    private void Start()
    {
	    fullSprite = full.GetComponent<SpriteRenderer>();
	    circleSprite = circle.GetComponent<SpriteRenderer>();
	    piece1Pos = piece1.transform.position;
	    piece2Pos = piece2.transform.position;
	    circlePos = circle.transform.position;
	    // The resting positions must be captured before these lines overwrite them, because
	    // DoAnimation tweens each piece back to its stored spot.
	    piece1.transform.position = new Vector3(14.6f, piece1.transform.position.y);
	    piece2.transform.position = new Vector3(-14.6f, piece2.transform.position.y);
	    circle.transform.position = new Vector3(0f, 10f);
	    lantatecGamesText.color = new Color(1f, 1f, 1f, 0f);
	    // About one launch in a thousand gets the alternate variant, and never when
	    // PlayerData.initLoad is set.
	    altStartup = Random.Range(0f, 1f) <= 0.001f && !PlayerData.initLoad;
	    if (altStartup)
	    {
		    lantatecGamesText.sprite = aaa;
	    }
	    Timing.RunCoroutine(DoAnimation().CancelWith(gameObject));
    }

    private IEnumerator<float> FinalRotate()
    {
	    float angle = 0f;
	    float startSpeed = 1000f;
	    float speed = startSpeed;
	    int loopTimes = 3;
	    bool didShine = false;
	    bool didShowName = false;
	    full.gameObject.SetActive(true);
	    model3D.gameObject.SetActive(true);
	    circleSprite.enabled = false;
	    fullSprite.enabled = false;
	    // Speed stays at 1000 degrees per second for the first turn, then falls linearly toward
	    // zero across the second. Because speed shrinks as angle nears 720, the loop normally ends
	    // on the progress > 0.99 check, at about 716 degrees.
	    while (angle <= 360 * loopTimes)
	    {
		    angle += Time.deltaTime * speed;
		    RotateToAngle(model3D, 90f);
		    RotateToAngle(full, 0f);
		    RotateToAngle(circle, 0f);
		    float progress = Mathf.Clamp((angle - 360) / 360f, 0f, 1f);
		    speed = Mathf.Lerp(startSpeed, 0f, progress);
		    // The flags make each one-shot tween start only once. For example, the shine fires
		    // past progress 0.85 (angle about 666) and the name past 0.92 (about 691).
		    if (!didShine && progress > 0.85f)
		    {
			    DoShine();
		    }
		    if (!didShowName && progress > 0.92f)
		    {
			    ShowName();
		    }
		    if (progress > 0.99f)
		    {
			    break;
		    }
		    yield return float.NegativeInfinity;
	    }
	    // Snaps the model to a fixed final pose, since the loop stops short of a whole turn.
	    model3D.transform.rotation = Quaternion.Euler(0f, 90f, 90f);
	    yield return Timing.WaitForSeconds(1f);
	    fade.gameObject.SetActive(true);
	    fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, 0f);
	    fade.DOColor(new Color(fade.color.r, fade.color.g, fade.color.b, 1f), 0.5f);
	    yield return Timing.WaitForSeconds(0.5f);
	    // Forces full opacity in case the tween has not quite finished when the wait ends.
	    fade.color = new Color(fade.color.r, fade.color.g, fade.color.b, 1f);
	    SceneManager.LoadScene("NewTitle");

	    // Sets only the Y Euler angle, to the shared spin angle plus an offset, and keeps X and Z.
	    void RotateToAngle(Transform obj, float offset)
	    {
		    obj.rotation = Quaternion.Euler(obj.rotation.eulerAngles.x, offset + angle, obj.rotation.eulerAngles.z);
	    }

	    void DoShine()
	    {
		    didShine = true;
		    shine.gameObject.SetActive(true);
		    shine.DOMoveX(6f, 0.6f).SetEase(Ease.Linear);
		    full.DOMoveY(1f, 0.6f).SetEase(Ease.InOutSine).SetDelay(0.2f);
		    circle.DOMoveY(1f, 0.6f).SetEase(Ease.InOutSine).SetDelay(0.2f);
	    }

	    void ShowName()
	    {
		    didShowName = true;
		    full.DOMoveY(1f, 1f).SetEase(Ease.InOutQuad);
		    circle.DOMoveY(1f, 1f).SetEase(Ease.InOutQuad);
		    model3D.DOMoveY(1f, 1f).SetEase(Ease.InOutQuad);
		    // The text is first moved up one unit so the tween below slides it down to -3.5 while
		    // it fades in.
		    lantatecGamesText.transform.position += Vector3.up * 1f;
		    lantatecGamesText.DOColor(Color.white, 0.6f).SetDelay(0.4f);
		    lantatecGamesText.transform.DOMoveY(-3.5f, 0.6f).SetDelay(0.4f).SetEase(Ease.InOutQuad);
	    }
    }

    private IEnumerator<float> PlaySound()
    {
	    yield return Timing.WaitForSeconds(0.05f);
		if (!altStartup)
			AudioManager.instance.PlaySound(SoundEffects.UI, "LantatecLogo");
		else 
			AudioManager.instance.PlaySound(SoundEffects.UI, "LantatecLogoAlt");
    }

    private IEnumerator<float> DoAnimation()
    {
	    yield return Timing.WaitForSeconds(0.5f);
		yield return float.NegativeInfinity;
	    piece1.transform.DOMove(piece1Pos, 0.7f).SetEase(Ease.OutBack, 0.5f);
	    // Only piece2's tween hides the halves when done; both tweens last 0.7 s, so the halves
	    // land together.
	    piece2.transform.DOMove(piece2Pos, 0.7f).SetEase(Ease.OutBack, 0.5f).OnComplete(EnableFull);
	    Timing.RunCoroutine(PlaySound());
	    yield return Timing.WaitForSeconds(0.5f);
	    // Starts 0.5 s after the halves, and its landing chains into BounceDown and so into the
	    // whole spin sequence.
	    circle.transform.DOMove(circlePos, 0.2f).SetEase(Ease.Linear).OnComplete(BounceDown);
    }

    private void BounceDown()
    {
	    float moveY = -0.5f;
	    Timing.RunCoroutine(FinalRotate());
	    // Each dip's completion returns the other piece to y 0; both dips last 0.175 s, so the two
	    // pieces return together.
	    full.DOMoveY(moveY, 0.175f).SetEase(Ease.OutSine).OnComplete(() =>
	    {
		    circle.DOMoveY(0f, 0.2f).SetEase(Ease.InOutSine);
	    });
	    circle.DOMoveY(moveY, 0.175f).SetEase(Ease.OutSine).OnComplete(() =>
	    {
		    full.DOMoveY(0f, 0.2f).SetEase(Ease.InOutSine);
	    });
    }

    /// <summary>
    /// Hides both halves once they have met.
    /// </summary>
    private void EnableFull()
    {
	    piece1.gameObject.SetActive(false);
	    piece2.gameObject.SetActive(false);
    }
}
