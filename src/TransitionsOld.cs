/*
 * Plays full-screen transitions that cover the screen, optionally run an action or load another
 * scene while it is covered, and then uncover it. The static DoTransition overloads store their
 * settings in static fields and call the style's entry in the transitions dictionary. Start fills
 * that dictionary with this instance's methods, so an instance must have started before any static
 * call. Each entry starts the instance DoTransition coroutine with a covering run and an
 * uncovering run of the same effect; the uncovering run gets the negated speed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public enum TransitionStyle
{
	Fade,
	Circle, 
	Pixelate,
	BottomToTop,
	TopToBottom,
	FromCenter,
	WarpedStar,
	TopBottom
}

public class TransitionsOld : MonoBehaviour
{
	/// <summary>
	/// Holds instance methods bound in Start. It stays null until then, and a later Start replaces
	/// it with the newest instance's methods.
	/// </summary>
	public static Dictionary<TransitionStyle, Action> transitions;
	public static bool BlackScreen;
	/// <summary>
	/// Tint used by Fade. It is reset to black after each uncovering fade, so a custom colour lasts
	/// for one transition only.
	/// </summary>
	public static Color FadeColor;

	[SerializeField]
	private Image fadeImage;
	[SerializeField]
	private Material circleMaterial;
	[SerializeField]
	private Image circleImage;
	[SerializeField]
	private Material pixelateMaterial;

	// speed of transition
	private static float transitionSpeed;
	private static float waitBetweenTransitions;
	private static int sceneToLoad;
	private static Action actionToPerform;
	private static bool changeScene;
	private static bool unloadLevelObjects;

	/// <summary>
	/// Set from the time scale at the start of each transition; Circle and Pixelate read it, through
	/// GetDeltaTime, and the wait between the two runs follows it.
	/// </summary>
	private static bool useUnscaledTime;
	
	// Returns @deltaTime accounting for whether a timescale has been applied or not.
	float GetDeltaTime()
	{
		if (!useUnscaledTime)
			return Time.deltaTime;

		return Time.unscaledDeltaTime;
	}

	IEnumerator Pixelate(float speed)
	{
		// A positive speed coarsens the image from 400 cells to 10 while darkening it, and a
		// negative speed refines it from 10 back to 400. At speed 1 a pass covers 390 cells at 750
		// per second, taking about 0.52 s.
		float cells = speed > 0 ? 400f : 10f;
		pixelateMaterial.SetFloat("_Columns", cells);
		pixelateMaterial.SetFloat("_Rows", cells);

		Camera.main.GetComponent<PixelateImageEffect>().enabled = true;
		fadeImage.enabled = true;
		while ((cells > 10 && speed > 0) || (cells < 400 && speed < 0))
		{
			cells -= GetDeltaTime() * speed * 750f;
			pixelateMaterial.SetFloat("_Columns", cells);
			pixelateMaterial.SetFloat("_Rows", cells);
			// Covering reaches alpha 0.95 at 10 cells; uncovering starts at (400-10)/400 = 0.975
			// and approaches 0 as it nears 400.
			if (speed > 0)
				fadeImage.color = new Color(0, 0, 0, (200f - cells) / 200f);
			else
				fadeImage.color = new Color(0, 0, 0, (400f - cells) / 400f);


			yield return null;
		}

		Camera.main.GetComponent<PixelateImageEffect>().enabled = false;
		// Adding 1 to alpha makes the covering image fully opaque. After uncovering, the image is
		// disabled instead.
		fadeImage.color += new Color(0, 0, 0, 1);
		fadeImage.enabled = speed > 0;
	}

	private void PixelateTransition()
	{
		StartCoroutine(DoTransition(Pixelate(transitionSpeed), Pixelate(-transitionSpeed)));
	}

	IEnumerator Fade(float speed)
	{
		fadeImage.enabled = true;

		// Set to black then fade
		fadeImage.color = new Color(FadeColor.r, FadeColor.g, FadeColor.b, speed < 0 ? 1 : 0);
		Color target = new Color(FadeColor.r, FadeColor.g, FadeColor.b, speed > 0 ? 1 : 0);
		// The tween lasts 1/|speed| seconds, e.g. 0.5 s at speed 2, and SetUpdate(true) lets it
		// run while the time scale is 0.
		yield return fadeImage.DOColor(target, 1/Mathf.Abs(speed)).SetUpdate(true).WaitForCompletion();

		fadeImage.enabled = speed > 0;
		if (speed < 0)
			FadeColor = Color.black;
	}

	private void FadeTransition()
	{
		StartCoroutine(DoTransition(Fade(transitionSpeed), Fade(-transitionSpeed)));
	}

	IEnumerator Circle(float speed = 1)
	{
		float radius = speed > 0 ? 1 : 0;
		circleMaterial.SetFloat("_Radius", radius);

		circleImage.enabled = true;
		while ((radius > 0 && speed > 0) || (radius < 1f && speed < 0))
		{
			radius -= GetDeltaTime() * speed;
			circleMaterial.SetFloat("_Radius", radius);
			yield return null;
		}

		// Snaps to the exact end radius because the last step overshoots it; closing runs from 1
		// to 0 in 1/speed seconds.
		circleMaterial.SetFloat("_Radius", speed > 0 ? 0f : 1f);
		circleImage.enabled = speed > 0;
	}

	private void CircleTransition()
	{
		StartCoroutine(DoTransition(Circle(transitionSpeed), Circle(-transitionSpeed)));
	}

	IEnumerator DoTransition(IEnumerator transitionIn, IEnumerator transitionOut)
	{
		if (changeScene)
			PlayerInput.instance.enabled = false;

		// Also true when paused at time scale 0, so Circle, Pixelate and the wait between the two runs
		// keep moving while the game is paused.
		useUnscaledTime = Time.timeScale < 1;
		
		yield return StartCoroutine(transitionIn);

		BlackScreen = true;
		// The action and the scene load run only after the covering effect has finished.
		if (actionToPerform != null)
			actionToPerform();
		if (changeScene)
			yield return StartCoroutine(ChangeScene(unloadLevelObjects));

		if (useUnscaledTime)
			yield return new WaitForSecondsRealtime(waitBetweenTransitions);
		else
			yield return new WaitForSeconds(waitBetweenTransitions);

		BlackScreen = false;
		yield return StartCoroutine(transitionOut);
		if (changeScene)
			PlayerInput.instance.enabled = true;
	}

	public static void DoTransition(TransitionStyle transitionStyle, float speed = 1f, float waitTime = 0f, Action action = null)
	{
		// These values are static and are read when the coroutine reaches the covered phase, so
		// another call before then replaces them for the running transition.
		SetTransitionValues(speed, waitTime, false, false, action);
		TransitionsOld.transitions[transitionStyle]();
	}

	public static void DoTransition(TransitionStyle transitionStyle, Action action)
	{
		// Default values for speed and wait time
		SetTransitionValues(1, 0, false, false, action);
		TransitionsOld.transitions[transitionStyle]();
	}

	public static void DoTransition(TransitionStyle transitionStyle, int loadScene, bool _unloadLevelObjects = false, float speed = 1f, float waitTime = 0f)
	{
		SetTransitionValues(speed, waitTime, true, _unloadLevelObjects);
		sceneToLoad = loadScene;
		TransitionsOld.transitions[transitionStyle]();
	}

	public static void DoTransition(TransitionStyle transitionStyle, float waitTime = 1f)
	{
		SetTransitionValues(1f, waitTime, false, false);
		TransitionsOld.transitions[transitionStyle]();
	}

	private static void SetTransitionValues(float speed = 1f, float waitTime = 0f, bool _changeScene = false, bool _unloadLevelObjects = false, Action action = null)
	{
		TransitionsOld.transitionSpeed = speed;
		TransitionsOld.waitBetweenTransitions = waitTime;
		TransitionsOld.changeScene = _changeScene;
		TransitionsOld.unloadLevelObjects = _unloadLevelObjects;
		TransitionsOld.actionToPerform = action;
	}

	void Start()
	{
		FadeColor = Color.black;
		
		TransitionsOld.transitions = new Dictionary<TransitionStyle, Action>();
		TransitionsOld.transitions[TransitionStyle.Fade] = FadeTransition;
		TransitionsOld.transitions[TransitionStyle.Circle] = CircleTransition;
		TransitionsOld.transitions[TransitionStyle.Pixelate] = PixelateTransition;
	}

	IEnumerator ChangeScene(bool unloadLevelObjects = false)
	{
		if (unloadLevelObjects)
			PauseMenu.instance.UnloadLevelObjects();

		// Removed before the additive load so the old and new scenes do not both have a listener
		// at once.
		if (Camera.main != null)
			Destroy(Camera.main.GetComponent<AudioListener>());
		if (CameraController.instance != null)
			CameraController.instance.camEnabled = false;
		if (Player.instance != null)
			Player.instance.gameObject.SetActive(false);

		string currentScene = SceneManager.GetActiveScene().name;

		// The load is additive, so the old scene stays while the new one loads; the old scene is
		// then unloaded by the name recorded before the load.
		AsyncOperation async = SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);
		async.allowSceneActivation = true;

		yield return async;

		SceneManager.UnloadSceneAsync(currentScene);

		// Sets time scale back to 1 in case it was changed
		Time.timeScale = 1;
		yield return null;
	}

	/// <summary>
	/// Does nothing but wait one frame.
	/// </summary>
	public IEnumerator YieldFadeIn(float speed = 1)
	{
		yield return null;
	}

	public IEnumerator YieldFadeOut(float speed = -1)
	{
		yield return null;
	}
}
