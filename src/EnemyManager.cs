/*
 * Singleton, set in Start, that gives enemies shared checks. These cover camera visibility with a
 * margin, whether the player is in an attacking state, player-side tags, and destruction by
 * distance from the camera.
 */
using UnityEngine;

public class EnemyManager : MonoBehaviour
{
	public static EnemyManager instance;

	const float rangeBeforeEnemyDestroyed = 45;
	/// <summary>
	/// Compared against squared distance, so a 45-unit range needs no square root.
	/// </summary>
	const float rangeBeforeEnemyDestroyedSqr = rangeBeforeEnemyDestroyed * rangeBeforeEnemyDestroyed;

	float startTime;
	public bool pauseEnemies;

	void Start()
	{
		startTime = Time.time;
		instance = this;
	}

	public bool IsVisibleToCamera(Vector2 pos, float size = 0.05f)
	{
		// Hacked fix for bug
		if (Time.time - startTime < 0.1f)
			return false;

		var viewportPos = CameraController.instance.cam.WorldToViewportPoint(pos);
		// The vertical margin is 2.5 times the horizontal one. With size 0.05, x must fall in
		// (-0.05, 1.05) and y in (-0.125, 1.125).
		return (viewportPos.x + size > 0 && viewportPos.x - size < 1 && viewportPos.y + size * 2.5f > 0 && viewportPos.y - size * 2.5f < 1);
	}

	public bool IsAttacked(Collider2D collision = null)
	{
		// A collider is judged only by its projectile tag. Otherwise, attacking states count
		// unless the player is dead or homing attacking, and slamming counts only when grounded.
		if (collision != null)
		{
			return collision.CompareTag("PlayerProjectile");
		}
		else if (Player.instance.sliding || Player.instance.dashBurst || Player.instance.doubleJumping || Player.instance.airKicking || (Player.instance.slamming && Player.instance.controller.collisions.below))
		{
			if (!Player.instance.dead && !Player.instance.homingAttacking)
			{
				return true;
			}
		}

		return false;
	}

	public static bool IsPlayerTag(Collider2D collision)
	{
		return collision.CompareTag("Player") || collision.CompareTag("AttackCollision") || collision.CompareTag("PlayerProjectile");
	}

	public static void DestroyEnemyWhenOffscreen(GameObject enemy)
	{
		if ((enemy.transform.position - CameraController.instance.transform.position).sqrMagnitude > rangeBeforeEnemyDestroyedSqr)
		{
			Destroy(enemy);
		}
	}
}
