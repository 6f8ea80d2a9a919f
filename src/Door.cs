/*
 * Moves the player from one door to its linked door. EnterDoor locks input and starts WalkToPoint,
 * which tweens the player horizontally toward this door, or toward a point beside it for
 * trigger-activated doors. WalkToPoint then either plays the entry animation through
 * EnterDoorAnimation or goes straight to ExitDoor. ExitDoor runs a screen transition, and while
 * the screen is covered it moves the player to the connected door and applies this door's music,
 * background, camera and minigame settings plus the connected door's chunk. Once the screen
 * uncovers, the player walks out, a checkpoint may be saved, and input and both doors' Interact
 * components are released.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Door : MonoBehaviour
{
	/// <summary>
	/// When true, leaving through the connected door records a checkpoint there, together with
	/// collectibles, barrier states and camera bounds.
	/// </summary>
	[SerializeField] private bool setCheckpointOnExit = true;
	/// <summary>
	/// Read on exit: false hides the background object, true turns it back on if it was off.
	/// </summary>
	[SerializeField] private bool bgEnabledOnExit = true;
	/// <summary>
	/// Turns camera movement off after the warp and is also passed to the camera reset.
	/// </summary>
	[SerializeField] private bool lockCameraOnExit = false;
	[SerializeField] private bool setCameraHeight = false;
	public GameObject connectedDoor;
	[SerializeField] private Animator doorOnEnter = null; // The door animation for when the player is entering the door
	[SerializeField] private Animator doorOnExit = null; // The door animation for when the player is exiting the door
	[SerializeField] private string musicAfterTransition;
	/// <summary>
	/// Zoom applied on exit; zero or less leaves the current zoom unchanged.
	/// </summary>
	public float camZoomFactor = 0f;
	[SerializeField] float cameraHeight;
	[Header("Optional")]
	public string chunkName;
	[SerializeField] private MinigameMain minigameToReset = null;
	/// <summary>
	/// Used as 1 or -1: it scales the 3-unit exit walk, the 2.2-unit checkpoint offset and the
	/// 6-unit approach point for trigger doors, and it sets the player's facing on arrival.
	/// </summary>
	public int exitDirection = 1; // The direction the player moves when exiting the door
	private Door connectedDoorScript; // The script of the connected door
	private Player player; // The player's script
	private Interact interact;
	/// <summary>
	/// The player shrinks to this scale while entering, and it is also the starting scale when
	/// walking out of a door.
	/// </summary>
	private float spriteScaleSmall = 0.9f;

	private void Start() {
		player = Player.instance;
		interact = GetComponent<Interact>();
		// if connected door is not null, get the Door script component of it
		if(connectedDoor) {
			// connectedDoorScript stays null without a connected door, yet ExitDoor and
			// UpdateCheckpointOnExit read it, so any door the player enters needs connectedDoor
			// set to an object with a Door component.
			connectedDoorScript = connectedDoor.GetComponent<Door>();
		}
	}

	// Called when a player is exiting the door
	private void UpdateCheckpointOnExit() {
		if(setCheckpointOnExit) {
			CollectibleManager.instance.UpdateCollectibles();
			// The respawn point sits 2.2 units in front of the connected door along its
			// exitDirection; a door at x = 50 with exitDirection -1 gives x = 47.8 at the door's
			// height.
			CheckpointManager.instance.checkpointPosition = connectedDoorScript.gameObject.transform.position + Vector3.right * connectedDoorScript.exitDirection * 2.2f;
			CheckpointManager.instance.NewCheckpoint(gameObject);
			CheckpointManager.instance.characterToRespawnAs = Player.currentCharacter;
			CheckpointManager.instance.dir = connectedDoorScript.exitDirection;
			if(BarrierManager.instance) {
				BarrierManager.instance.SaveBarrierStates();
			}
			if(CameraBoundsData.instance) {
				CameraBoundsData.instance.SaveBounds();
			}
		}
	}
	private IEnumerator EnterDoorAnimation() {
		if(doorOnEnter) {
			// A partly played opening is resumed from its mirrored point: at normalizedTime 0.3
			// the door plays from 0.7, while 0 or anything at or past 1 restarts from 0.
			float normTime = doorOnEnter.GetCurrentAnimatorStateInfo(0).normalizedTime;
			if(normTime < 1.0f && normTime != 0.0f) { // Invert normTime
				normTime = 1.0f - normTime;
			} else {
				normTime = 0.0f;
			}
			player.anim.Play("Idle");
			doorOnEnter.Play("OpenDoor", 0, normTime);
			doorOnEnter.speed = 1.0f;
			doorOnEnter.enabled = true;
			// The wait shrinks when starting partway: 0.4 - 0.7 * 0.5 = 0.05 seconds in the
			// example above, and 0.4 seconds from the start.
			yield return new WaitForSeconds(0.4f - normTime * 0.5f);
		}
		
		// Snaps the player to the door's x and stops horizontal motion so the walk-in plays
		// centred on the door.
		player.transform.position = new Vector3(transform.position.x, player.transform.position.y);
		player.velocity.x = 0f;

		player.anim.Play("WalkIntoDoor");
		player.sprite.flipX = false;
		// Shrinks to 0.9 and fades alpha to 0 over 0.8 seconds; ExitDoor starts after 0.5 seconds
		// and its transition covers the remainder.
		player.transform.DOScale(spriteScaleSmall, 0.8f).SetEase(Ease.Linear);
		player.sprite.DOColor(new Color(1f, 1f, 1f, 0f), 0.8f).SetEase(Ease.Linear);

		yield return new WaitForSeconds(0.5f);
		StartCoroutine(ExitDoor());
	}
	private IEnumerator ExitDoor(Tweener doorEnterTween = null) {
		Interact connectedInteract = connectedDoor.GetComponent<Interact>();
		// The branch follows the destination's Interact setting: a trigger-activated destination
		// gets a fade and a walk-out, any other gets the door-opening walk-out animation.
		if(connectedInteract.activateOnTriggerEnter) {
			connectedInteract.SetInteractInUse(true);
			Vector2 newPos = connectedDoor.transform.position.ToVector2();
			
			Transitions.DoTransition().SetStyle(TransitionStyle.Circle, TransitionStyle.Fade).SetDuration(0.75f, 0.5f).SetWaitTime(0.5f);
			// Everything up to the next wait happens while the transition hides the screen.
			yield return new WaitUntil(() => Transitions.ScreenCovered);
			
			player.anim.Play("Idle");
			if(musicAfterTransition.Length > 0) {
				AudioManager.instance.PlayMusic(musicAfterTransition);
			}
			yield return new WaitForSeconds(0.1f);

			if(connectedDoorScript.chunkName.Length > 0) {
				LevelTileChunkManager.instance.SetChunk(connectedDoorScript.chunkName);
			}

			if(BackgroundMain.instance) {
				// If we want the BG to become disabled on exit, disable it
				if(!bgEnabledOnExit) {
					BackgroundMain.instance.gameObject.SetActive(false);
				// Otherwise, if it is not already on, turn it on
				} else if(!BackgroundMain.instance.gameObject.activeSelf) {
					BackgroundMain.instance.gameObject.SetActive(true);
				}
			}

			// Undoes the shrink and fade from EnterDoorAnimation before placing the player at the
			// connected door.
			player.transform.localScale = new Vector3(1f, 1f, 1f);
			player.sprite.color = new Color(1f, 1f, 1f, 1f);
			player.rb.position = newPos;
			player.PositionPlayerOnGround(true);
			player.faceDirection = connectedDoorScript.exitDirection;
			
			if(minigameToReset) {
				minigameToReset.ResetMinigame();
			}

			if(camZoomFactor > 0f) {
				CameraController.instance.SetZoom(camZoomFactor);
			}

			if(setCameraHeight) {
				CameraController.instance.camHeight = cameraHeight;
			}

			// Resetting the camera before the screen is uncovered causes a frame of zoom to appear
			CameraController.instance.camMovementEnabled = !lockCameraOnExit;
			CameraController.instance.ResetCameraToPlayerPosition(lockCameraOnExit, true);
			
			yield return new WaitUntil(() => !Transitions.ScreenCovered);
			// Walks 3 units out along the destination's exitDirection; for a player at x = 20 with
			// exitDirection 1 and moveSpeed 6, the target is 23, dist = -3, time = 3 / 6 * 1.3 =
			// 0.65 seconds, and faceDirection becomes 1.
			float newPosX = newPos.x + connectedDoorScript.exitDirection*3;
			float dist = player.transform.position.x - newPosX;
			float time = (Mathf.Abs(dist) / player.moveSpeed)*1.3f;
			player.rb.DOMoveX(newPosX, time).SetEase(Ease.Linear);
			player.anim.Play("ForceWalk");
			player.faceDirection = Mathf.Sign(-dist);
			yield return new WaitForSeconds(time);
			
			UpdateCheckpointOnExit();
			player.anim.Play("Idle");

			PlayerInput.instance.EnableInput();
			player.hideOrbs = false;
			interact.SetInteractInUse(false);
			connectedInteract.SetInteractInUse(false);
		} else {
			connectedInteract.SetInteractInUse(true);
			Transitions.DoTransition().SetStyle(TransitionStyle.Circle, TransitionStyle.FromCenter).SetDuration(0.75f, 0.75f).SetWaitTime(0.5f);
			yield return new WaitUntil(() => Transitions.ScreenCovered);

			if(musicAfterTransition.Length > 0) {
				AudioManager.instance.PlayMusic(musicAfterTransition);
			}
			yield return new WaitForSeconds(0.1f);

			if(connectedDoorScript.chunkName.Length > 0) {
				LevelTileChunkManager.instance.SetChunk(connectedDoorScript.chunkName);
			}

			// Runs once while the screen is covered; unlike the fade branch, it places the player
			// one unit above the connected door before grounding.
			void ExitDoorPosition() {
				if(BackgroundMain.instance) {
					// If we want the BG to become disabled on exit, disable it
					if(!bgEnabledOnExit) {
						BackgroundMain.instance.gameObject.SetActive(false);
					// Otherwise, if it is not already on, turn it on
					} else if(!BackgroundMain.instance.gameObject.activeSelf) {
						BackgroundMain.instance.gameObject.SetActive(true);
					}
				}

				// Kill(false) stops the approach tween without jumping to its end, and the player
				// is set small and invisible so the walk-out grow and fade-in starts from that
				// state.
				if(doorEnterTween != null) { // The player is walking out of the door, not warping out of it (it was snapped shut)
					doorEnterTween.Kill(false);
					player.transform.localScale = new Vector3(spriteScaleSmall, spriteScaleSmall, 1f);
					player.sprite.color = new Color(1f, 1f, 1f, 0f);
				}

				Vector2 newPos = connectedDoor.transform.position + Vector3.up;
				player.rb.position = newPos;
				player.faceDirection = connectedDoorScript.exitDirection;
				player.PositionPlayerOnGround(true);

				if(minigameToReset) {
					minigameToReset.ResetMinigame();
				}

				if(camZoomFactor > 0f) {
					CameraController.instance.SetZoom(camZoomFactor);
				}

				if(setCameraHeight) {
					CameraController.instance.camHeight = cameraHeight;
				}

				// Resetting the camera before the screen is uncovered causes a frame of zoom to appear
				CameraController.instance.camMovementEnabled = !lockCameraOnExit;
				CameraController.instance.ResetCameraToPlayerPosition(lockCameraOnExit, true);
			}
			ExitDoorPosition();
			yield return new WaitUntil(() => !Transitions.ScreenCovered);

			// Opens the exit door 0.25 seconds after the screen uncovers and gives it 0.5 seconds
			// before the player walks out.
			if(doorOnExit) {
				yield return new WaitForSeconds(0.25f);
				doorOnExit.Play("OpenDoor", 0, 0f);
				doorOnExit.speed = 1.0f;
				doorOnExit.enabled = true;
				yield return new WaitForSeconds(0.5f);
			}

			player.anim.Play("WalkOutOfDoor");
			// Scaling takes 1 second but the fade-in and the wait take 0.8, so the grow can still
			// be finishing when input returns.
			player.transform.DOScale(1f, 1f).SetEase(Ease.Linear);
			player.sprite.DOColor(new Color(1f, 1f, 1f, 1f), 0.8f).SetEase(Ease.Linear);
			yield return new WaitForSeconds(0.8f);
			
			UpdateCheckpointOnExit();
			player.anim.Play("Idle");
			if(doorOnExit) {
				doorOnExit.Play("CloseDoor", 0, 0f);
			}

			PlayerInput.instance.EnableInput();
			player.hideOrbs = false;
			interact.SetInteractInUse(false);
			connectedInteract.SetInteractInUse(false);
			connectedDoor.GetComponent<Interact>().DisplayInput();
		}

		// Parks the entry door's animator on the first frame of OpenDoor at speed 0, so the next
		// EnterDoorAnimation reads normalizedTime 0 and plays the full opening.
		if(doorOnEnter) {
			doorOnEnter.Play("OpenDoor", 0, 0f);
			doorOnEnter.speed = 0f;
		}
	}
	private IEnumerator WaitUntilLanded() {
		yield return new WaitUntil(() => player.controller.collisions.below);
		player.anim.Play("ForceWalk");
	}
	private IEnumerator WalkToPoint(Vector2 position, bool activateOnTriggerEnter = false) {
		// Duration is distance over moveSpeed, stretched by 1.3: from x = 10 to a target at x = 4
		// with moveSpeed 6, dist = 6, time = 1.3 seconds, and faceDirection = Sign(-6) = -1.
		float dist = player.rb.position.x - position.x;
		float time = (Mathf.Abs(dist) / player.moveSpeed);

		time *= 1.3f;

		// Camera follow stays off during the approach; ExitDoor sets it again from
		// lockCameraOnExit.
		CameraController.instance.camMovementEnabled = false;

		if(player.controller.collisions.below) {
			player.anim.Play("ForceWalk");
		} else { // The player is jumping, so make him start walking as soon as he is on the ground
			StartCoroutine(WaitUntilLanded());
		}
		
		Tweener doorEnterTween = player.rb.DOMoveX(position.x, time).SetEase(Ease.Linear);
		player.faceDirection = Mathf.Sign(-dist);
		// Trigger doors walk for only 0.5 seconds before ExitDoor starts, and the tween keeps
		// running into it.
		yield return new WaitForSeconds(activateOnTriggerEnter ? 0.5f : time);

		if(!activateOnTriggerEnter) {
			StartCoroutine(EnterDoorAnimation());
		} else {
			StartCoroutine(ExitDoor(doorEnterTween));
		}
		
	}
	public void EnterDoor(bool activateOnTriggerEnter = false) {
		player.hideOrbs = true;
		PlayerInput.instance.DisableInput(Vector2.zero);

		if(activateOnTriggerEnter) {
			// A trigger-activated entry walks to a point 6 units on the side opposite
			// exitDirection: a door at x = 30 with exitDirection 1 sends the player to x = 24.
			StartCoroutine(WalkToPoint((transform.position.ToVector2() + new Vector2(-exitDirection * 6f, 0)), true));
		} else {
			StartCoroutine(WalkToPoint(transform.position.ToVector2(), false));
		}
	}
	/// <summary>
	/// Draws a half-transparent line to the connected door in the scene view.
	/// </summary>
	private void OnDrawGizmos() {
		if(connectedDoor) {
			Gizmos.color = new Color(1f, 1f, 1f, 0.5f);
			Gizmos.DrawLine(transform.position, connectedDoor.transform.position);
		}
	}
}
