/*
 * Arranges the child orbs around a target, the player unless SetTarget changes it, using the
 * standing-still state reported by the level HUD. While standing still, the whole group floats
 * above the target and the orbs fan out from its center and then orbit it. On movement the orbs
 * collapse inward, the group glides onto the target and the orbs are switched off. The orb at
 * index Player.currentCharacter is hidden, and activeOrbs holds the others in child order.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
public class CharacterOrbs : MonoBehaviour {

	public static CharacterOrbs instance;

	Transform target;
	float smoothing = 0.15f;
	float heightAbove = 1.2f;

	float circleSpeed = 0.5f;
	float circleRadius = 0.5f;
	[HideInInspector]
	public bool canHide = true;

	bool standingStill = true;

	Transform[] orbs; //All orbs in the merliah's orbs object
	Transform[] activeOrbs; //All orb that are active, or a subset of the orbs array
	Animator[] orbAnims; //All orb animators

	Vector2 velocitySmoothing;

	float circleAmount,circleAccel; //Used for determining the sine and cosine

	void Start() {
		if(target == null)target = Player.instance.transform;
		instance = this;

		int numOrbs = transform.childCount;
		orbs = new Transform[numOrbs];
		// One slot fewer than the child count, because the current character's orb is left out;
		// OnSwap fills it.
		activeOrbs = new Transform[numOrbs-1];
		orbAnims = new Animator[numOrbs];

		//Get all the orbs
		for(int i = 0; i < numOrbs; i++) {
			orbs[i] = transform.GetChild(i);
		}
		for(int i = 0; i < numOrbs; i++) {
			orbAnims[i] = orbs[i].GetComponent<Animator>();
		}

		MEC.Timing.RunCoroutine(StartAnimationsAtDifferentTimes().CancelWith(gameObject));

		//Initialize the orbs
		OnSwap();
	}

	/// <summary>
	/// Snaps the group onto the new target and replays the fan-out from the center. The
	/// standingStill flag is not changed.
	/// </summary>
	public void SetTarget(Transform newTarget) {
		transform.position = newTarget.position;
		target = newTarget;
		for(int i = 0; i < activeOrbs.Length; i++) {
			activeOrbs[i].transform.localPosition = Vector2.zero;
		}
		OnStandStill();
	}

	public void SetOrbsActive(bool active = true) {
		for(int i = 0; i < activeOrbs.Length; i++) {
			activeOrbs[i].gameObject.SetActive(active);
		}
	}

	IEnumerator<float> StartAnimationsAtDifferentTimes() {
		//Makes the orb animations not all start at the same time to be more visually pleasing
		for(int i = 0; i < orbAnims.Length; i++) {
			orbAnims[i].speed = 0f;
			yield return MEC.Timing.WaitForSeconds(Random.Range(0.1f,0.25f));
			orbAnims[i].speed = 1f;
		}
	}

	/// <summary>
	/// With 4 children and current 1, activeOrbs becomes [0, 2, 3]. The other orbs are only
	/// switched on when standing still or when forceEnable is set.
	/// </summary>
	public void OnSwap(bool forceEnable = false) {
		int current = Player.currentCharacter;
		int activeIndex = 0;
		orbs[current].gameObject.SetActive(false);
		for(int i = 0; i < orbs.Length; i++) {
			if(i != current) {
				activeOrbs[activeIndex] = orbs[i];
				activeIndex++;
				if(standingStill || forceEnable) {
					orbs[i].gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// circleAmount counts revolutions. circleAccel ramps from 0 to 1 over 0.4 s, so the spin eases
	/// in after each stand-still.
	/// </summary>
	void MoveInCircle() {
		circleAmount += Time.deltaTime * (circleSpeed * circleAccel);
		circleAccel = Mathf.Clamp(circleAccel + Time.deltaTime * 2.5f,0f,1f);
		for(int i = 0; i < activeOrbs.Length; i++) {
			// Spaces the orbs evenly, e.g. 3 orbs sit at 2π/3, 4π/3 and 2π. The halved Y radius
			// gives a 0.5 by 0.25 ellipse.
			float positionOffset = (float)(i+1) / activeOrbs.Length * Mathf.PI * 2f;
			float pos = circleAmount * Mathf.PI * 2f + positionOffset;
			float posX = Mathf.Cos(pos) * circleRadius;
			float posY = Mathf.Sin(pos) * circleRadius * 0.5f;
			activeOrbs[i].transform.localPosition = new Vector2(posX,posY);
		}
	}

	IEnumerator<float> OrbsAnimated() {
		yield return MEC.Timing.WaitForSeconds(0.6f);
		orbsAnimating = false;
	}

	bool orbsAnimating;
	
	/// <summary>
	/// Tweens each orb to the slot MoveInCircle gives at circleAmount 0, so the orbit starts
	/// without a jump. orbsAnimating holds the orbit off for the 0.6 s the tween takes.
	/// </summary>
	void OnStandStill() {
		orbsAnimating = true;
		circleAmount = 0f;
		circleAccel = 0f;
		transform.position = target.position;
		for(int i = 0; i < activeOrbs.Length; i++) {
			
			float positionOffset = (float)(i+1) / activeOrbs.Length * Mathf.PI * 2f;
			float pos = Mathf.PI * 2f + positionOffset;
			float posX = Mathf.Cos(pos) * circleRadius;
			float posY = Mathf.Sin(pos) * circleRadius * 0.5f;
			activeOrbs[i].transform.localPosition = Vector2.zero;
			activeOrbs[i].transform.DOLocalMove(new Vector2(posX,posY),0.6f).SetEase(Ease.InOutSine);
			if(!activeOrbs[i].gameObject.activeInHierarchy) {
				activeOrbs[i].gameObject.SetActive(true);
			}
		}
		
		MEC.Timing.RunCoroutine(OrbsAnimated().CancelWith(gameObject));
	}

	void OnMove() {
		for(int i = 0; i < activeOrbs.Length; i++) {
			activeOrbs[i].transform.DOLocalMove(Vector2.zero,0.2f).SetEase(Ease.InSine);
		}
		MEC.Timing.RunCoroutine(GatherOnTarget().CancelWith(gameObject));
	}

	void Update() {
		//I know this isn't great for determining whether the level hud is standing still or not, it's just the easiest way without doing more complex stuff
		if(!standingStill && !Player.instance.swimming) {
			if(LevelHUD.instance == null || (LevelHUD.instance.standingStill)) {
				standingStill = true;
				OnStandStill();
			}
		}else {
			if(standingStill) {
				if(LevelHUD.instance == null || !LevelHUD.instance.standingStill) {
					standingStill = false;
					if(canHide)OnMove();
				}
			}
		}


		if(Player.instance.hideOrbs && canHide) {
			OnMove();
		}

		if(standingStill) {
			Vector2 standStillTargetPos = target.position;
			// The goal is 0.5 below the target while crawling or sliding, otherwise 1.2 above,
			// with a ±0.15 bob. It is then moved 0.6 against the facing direction, e.g. target
			// (0,0) facing right gives (-0.6, 1.2±0.15).
			float targetOffsetY = ((Player.instance.crawling || Player.instance.sliding) ? standStillTargetPos.y - 0.5f : standStillTargetPos.y + heightAbove) + (Mathf.Sin(Time.time * 4f) * 0.15f);
			Vector2 standStillTargetPosWithOffset = new Vector2(standStillTargetPos.x,targetOffsetY);
			standStillTargetPosWithOffset -= Vector2.right * Player.instance.faceDirection * 0.6f;
			transform.position = Vector2.SmoothDamp(transform.position,standStillTargetPosWithOffset,ref velocitySmoothing,smoothing);
			if(orbsAnimating == false) {
				MoveInCircle();
			}
		}
	}

	IEnumerator<float> GatherOnTarget() {
		while((!standingStill || Player.instance.hideOrbs) && Vector2.Distance(transform.position,target.position) > 0.4f) {
			Vector2 standStillTargetPos = target.position;
			transform.position = Vector2.SmoothDamp(transform.position,standStillTargetPos,ref velocitySmoothing,0.04f);
			yield return MEC.Timing.WaitForOneFrame;
		}
		// If standing still resumed during the gather, the orbs stay active.
		if(!standingStill || Player.instance.hideOrbs) {
			SetOrbsActive(false);
		}
	}
}
