/*
 * Runs the level-end sequence when the player touches the goal balloon. The first touch records
 * the level results, slows time to 0.01 and starts PopBalloon, which zooms and centres the camera
 * and starts Beams. Its waits and most of its tweens run on real time, so the sequence advances
 * despite the slowdown. PopBalloon keeps shaking the camera until Beams raises the time scale to
 * 0.2, which releases it to burst the balloon; meanwhile Beams fades the light beams out and then
 * fades to the EndCard scene. lastLevelCompleted and levelCompletedFirst are static, so they
 * outlive the scene change.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoalBalloon : MonoBehaviour
{
	public static string lastLevelCompleted;
	public static bool levelCompletedFirst;

	GameObject flash, beam;
	SpriteRenderer balloonSprite;
	ParticleSystem confettiParticle;
	ParticleSystem[] burstParticles;
	SpriteRenderer[] beams;

	float startY;
	float defaultOrthoSize;
	Vector3 originalCamPos;

	bool popped;

	/// <summary>
	/// Static, so when it is set it blocks every goal balloon, not only this one.
	/// </summary>
	static bool activated;

	void Start()
	{
		balloonSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
		confettiParticle = transform.Find("ConfettiParticle").GetComponent<ParticleSystem>();

		beam = transform.Find("Beam").gameObject;
		beam.SetActive(false);

		Transform burstParticleParent = transform.Find("BurstParticles");
		burstParticles = new ParticleSystem[burstParticleParent.childCount];
		for(int i = 0; i < burstParticleParent.childCount; i++)
		{
			burstParticles[i] = burstParticleParent.GetChild(i).GetComponent<ParticleSystem>();
		}

		startY = transform.position.y;

		flash = transform.Find("Flash").gameObject;

		GenerateBeams();
	}

	void GenerateBeams()
	{
		int beamCount = 6;
		beams = new SpriteRenderer[beamCount];
		for(int i = 0; i < beamCount; i++)
		{
			GameObject newBeam = Instantiate(beam, transform);

			if(i > 0)
			{
				// The first beam keeps the balloon's rotation. The others are spaced 60 degrees
				// apart plus an integer offset from -15 to 19, so beam 2 lands between 105 and 139
				// degrees.
				float rot = 360f / beamCount * i + Random.Range(-15, 20);
				newBeam.transform.rotation = Quaternion.Euler(0, 0, rot);
			}

			beams[i] = newBeam.GetComponentInChildren<SpriteRenderer>(true);
		}
	}

	void EmitBurstParticles(int count)
	{
		for(int i = 0; i < burstParticles.Length; i++)
		{
			burstParticles[i].Emit(count);
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if(!popped && collision.CompareTag("Player") && !activated)
		{
			popped = true;
			UpdateStats();

			AudioManager.instance.PlaySound(SoundEffects.Objects, "GoalBalloonHit");
			Player.instance.sprite.sortingLayerName = "ParticlesMain";
			Player.instance.sprite.sortingOrder = -1;
			Player.instance.goalBallonPopped = true;
			PauseMenu.instance.canOpen = false;
			CharacterSwapUI.instance.Close(false);

			// Slow motion starts here, and PopBalloon's camera-shake loop waits for Beams to raise
			// the time scale again.
			Time.timeScale = 0.01f;

			Player.instance.SlidePow();
			StartCoroutine(PopBalloon());
		}
	}

	IEnumerator PopBalloon()
	{
		CameraController.instance.transform.DOShakePosition(0.1f, 0.55f, 40).SetUpdate(true);
		yield return new WaitForSecondsRealtime(0.3f);

		AudioManager.instance.PlaySound(SoundEffects.Objects, "GoalBalloonCharge");
		AudioManager.instance.StopMusicFadeOut(null, 0.5f);

		StartCoroutine(Beams());

		// Camera zoom and centre
		Vector3 camPos = CameraController.instance.transform.position;
		Vector3 pos = transform.position;

		CameraController.instance.camEnabled = false;
		CameraController.instance.camMovementEnabled = false;

		defaultOrthoSize = CameraController.instance.cam.orthographicSize;
		originalCamPos = CameraController.instance.transform.position;
		CameraController.instance.cam.DOOrthoSize(7.5f, 1).SetUpdate(true);
		CameraController.instance.transform.DOMove(new Vector3(pos.x, pos.y, camPos.z), 2.5f).SetUpdate(true);

		// Loops until Beams sets the time scale to 0.2, about a second after its last beam
		// appears, so the burst lines up with the beams fading out.
		while(Time.timeScale < 0.1f)
		{
			float wait = Random.Range(0.15f, 0.25f);
			CameraController.instance.ShakeCamera(Random.Range(0.2f, 0.3f), wait * 2);
			yield return new WaitForSecondsRealtime(wait);
		}

		CameraController.instance.transform.DOShakePosition(0.2f, 1.5f, 40).SetUpdate(true);
		balloonSprite.enabled = false;

		AudioManager.instance.StopSound(SoundEffects.Objects, "GoalBalloonCharge");
		AudioManager.instance.PlaySound(SoundEffects.Objects, "GoalBalloonPop");

		flash.SetActive(true);
		confettiParticle.Emit(70);
		EmitBurstParticles(10);
	}

	IEnumerator Beams()
	{
		transform.DOShakePosition(5, 0.1f, 20).SetUpdate(true);
		balloonSprite.material.DOFloat(1, "_colorAmount", 1.6f).SetUpdate(true);

		for(int i = 0; i < beams.Length; i++)
		{
			// The renderer's parent is treated as the cloned beam. It starts at half scale and
			// fully transparent, then grows and fades in over 0.25 seconds.
			beams[i].transform.parent.transform.localScale = new Vector3(0.5f, 0.5f, 1);
			beams[i].transform.localPosition += new Vector3(0, 0, -5);
			beams[i].transform.parent.transform.DOScale(1, 0.25f).SetUpdate(true);
			beams[i].transform.DOShakePosition(2, 0.2f, 10);
			beams[i].color = new Color(1, 1, 1, 0);
			beams[i].DOColor(Color.white, 0.25f).SetUpdate(true);
			beams[i].transform.parent.gameObject.SetActive(true);

			yield return new WaitForSecondsRealtime(Random.Range(0.05f, 0.1f));
		}

		balloonSprite.transform.DOScale(new Vector3(0.6f, 0.25f, 1), 0.3f).SetEase(Ease.InBack, 12).SetUpdate(true).SetDelay(0.75f);

		yield return new WaitForSecondsRealtime(1);
		// Raising the time scale ends PopBalloon's shake loop and triggers the burst.
		Time.timeScale = 0.2f;
		for(int i = 0; i < beams.Length; i++)
		{
			Destroy(beams[i].transform.parent.gameObject, 1);
			beams[i].DOColor(new Color(1, 1, 1, 0), 0.25f).SetUpdate(true);
		}

		Transitions.DoTransition().SetStyle(TransitionStyle.Fade, TransitionStyle.Circle)
			.SetDelay(0.8f).SetColor(Color.white)
			.SetDuration(1, 0.5f)
			.SetUpdate(true).SetScene("EndCard");
	}

	void UpdateStats()
	{
		CollectibleManager.instance.UpdateCollectibles();

		int collectedGems = CollectibleManager.instance.GetTotalSavedGems();
		int totalGems = CollectibleManager.instance.gemsInLevel;
		int collectedCoins = CollectibleManager.instance.savedCoins.Count;
		string[] coinNames = new string[collectedCoins];
		for(int i = 0; i < CollectibleManager.instance.savedCoins.Count; i++)
		{
			coinNames[i] = CollectibleManager.instance.savedCoins[i].name;
		}
		float levelTime = LevelTimer.GetLevelTime(true);
		string levelName = SceneManager.GetActiveScene().name;

		// A level with no stored stats counts as completed for the first time. The check runs
		// before EndCardMain.LevelCompleted receives the new results.
		if(PlayerData.GetLevelStats(levelName) == null)
		{
			levelCompletedFirst = true;
			WorldMap.PageGenerator.LevelCompleted(levelName);
		}
		else
		{
			levelCompletedFirst = false;
		}


		EndCard.EndCardMain.LevelCompleted(collectedGems, totalGems, collectedCoins, levelTime, levelName, Player.currentCharacter, coinNames);

		MinigameMain.ResetMinigames();
		lastLevelCompleted = levelName;
	}

	void Update()
	{
		if(!popped)
		{
			// While the balloon is unpopped, it bobs 0.25 above and below its starting height,
			// with a period of about 1.57 seconds.
			float y = startY + Mathf.Sin(Time.time * 4) * 0.25f;
			transform.position = new Vector3(transform.position.x, y, 0);
		}
		else
		{
			// After the pop, the confetti turns 10 degrees per real second, unaffected by the
			// slowdown.
			confettiParticle.transform.Rotate(new Vector3(0, 0, Time.unscaledDeltaTime * 10));
		}
	}
}
