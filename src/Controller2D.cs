/*
 * Moves a Rigidbody2D by one frame's displacement after clipping that displacement with raycasts
 * against collisionMask. Move runs DescendSlope, then HorizontalCollisions, then
 * VerticalCollisions. Each step edits the displacement by ref and sets flags in collisions, which
 * callers read afterwards. With antiGravity the "up" vector dir flips, so floor and ceiling swap
 * roles. Surfaces tagged One-sided, One-way-Platform or Stairs block only movement toward the
 * floor, and contact with BrachinGoo damages an attached Player.
 */
using UnityEngine;

public class Controller2D : RaycastController
{
	[HideInInspector] public Vector2 position;

	public CollisionInfo collisions = new CollisionInfo();
	public Rigidbody2D rb;

	public float maxSlopeAngle = 60;
	public bool slopeSensitive;

	private Enemy enemy;
	private Player player;

	public override void Start()
	{
		base.Start();
		collisions.faceDir = 1;
		rb = GetComponent<Rigidbody2D>();
		enemy = GetComponent<Enemy>();
		player = GetComponent<Player>();
		position = rb.position;
	}

	/// <summary>
	/// While timeScale is 0 Move does nothing. The first call after unpausing is also dropped, so
	/// the frame that resumes the game moves nothing.
	/// </summary>
	bool wasPaused;
	//Moves character based on movement and collision logic
	public void Move(Vector2 velocity, bool standingOnPlatform = false, int faceDir = 0, bool jumpedOnSlope = false, bool antiGravity = false)
	{
		if (rb == null) return;
		if (enemy != null && EnemyManager.instance != null && EnemyManager.instance.pauseEnemies) return;
		if (Time.timeScale == 0f)
		{
			if (!wasPaused)
				wasPaused = true;
			return;
		}
		else
		{
			if (wasPaused)
			{
				wasPaused = false;
				return;
			}
		}

		UpdateRaycastOrigins();
		// Reset moves the previous slopeAngle into slopeAngleOld, which HorizontalCollisions
		// compares against to detect a new slope.
		collisions.Reset();
		collisions.velocityOld = velocity;

		if (velocity.x != 0)
			collisions.faceDir = (faceDir == 0) ? (int)Mathf.Sign(velocity.x) : faceDir;

		// Descending is only tested when moving toward the floor: downward normally, upward with
		// reversed gravity.
		if (((velocity.y < 0 && !antiGravity) || (velocity.y > 0 && antiGravity))) DescendSlope(ref velocity, antiGravity);
		HorizontalCollisions(ref velocity, jumpedOnSlope, antiGravity);
		if (velocity.y != 0) VerticalCollisions(ref velocity, antiGravity);

		// The displacement is added straight to the body's position, so the caller must already
		// have scaled it by the frame time.
		position = rb.position + new Vector2(velocity.x, velocity.y);
		rb.position = position;

		// Applied after the collision passes so that a platform carrying the body keeps it
		// grounded even when the vertical rays missed.
		if (standingOnPlatform)
		{
			collisions.standingOnMovingPlatform = true;
			collisions.below = true;
		}
	}

	public static bool IsPlatformTag(RaycastHit2D hit)
	{
		return (hit.transform.CompareTag("One-sided") || hit.transform.CompareTag("Stairs") || hit.transform.CompareTag("One-way-Platform"));
	}

	void CheckIfIsGoo(RaycastHit2D hit)
	{
		if (player != null && hit.transform.CompareTag("BrachinGoo"))
		{
			player.TakeDamage(hit.point, false, false);
		}
	}

	/// <summary>
	/// Uses the same rays as HorizontalCollisions but changes no state. It returns the angle of the
	/// first solid hit, or 0 when nothing is in reach.
	/// </summary>
	public float GetSlopeAngle(Vector2 velocity, bool antiGravity)
	{
		float directionX = collisions.faceDir;
		float rayLength = Mathf.Abs(velocity.x) + skinWidth;

		Vector2 dir = (!antiGravity) ? Vector2.up : Vector2.down;
		for (int i = 0; i < horizontalRayCount; i++)
		{
			Vector2 rayOrigin;
			if (!antiGravity)
				rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
			else
				rayOrigin = (directionX == -1) ? raycastOrigins.topLeft : raycastOrigins.topRight;

			rayOrigin += dir * (horizontalRaySpacing * i);
			RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

			// Zero distance means the ray started inside a collider, so that hit carries no usable
			// normal.
			if (hit)
				if (!hit.transform.CompareTag("One-sided") && !hit.transform.CompareTag("One-way-Platform") && hit.distance != 0)
					return Vector2.Angle(hit.normal, dir);
		}
		return 0;
	}

	void HorizontalCollisions(ref Vector2 velocity, bool jumpedOnSlope, bool antiGravity)
	{
		float directionX = collisions.faceDir;
		float rayLength = Mathf.Abs(velocity.x) + skinWidth;
		Vector2 dir = (!antiGravity) ? Vector2.up : Vector2.down;
		// A near-zero horizontal move would give a ray too short to see an adjacent wall, so a
		// fixed 0.03 length keeps wall contact detected while standing still.
		if (Mathf.Abs(velocity.x) < skinWidth)
		{
			rayLength = .03f;
		}

		for (int i = 0; i < horizontalRayCount; i++)
		{
			Vector2 rayOrigin;
			if (!antiGravity)
				rayOrigin = (directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight;
			else
				rayOrigin = (directionX == -1) ? raycastOrigins.topLeft : raycastOrigins.topRight;
			rayOrigin += dir * (horizontalRaySpacing * i);
			RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);

			if (hit)
			{
				if (!hit.transform.CompareTag("One-sided") && !hit.transform.CompareTag("One-way-Platform") && hit.distance != 0)
				{
					float slopeAngle = Vector2.Angle(hit.normal, dir);

					// Stairs steeper than maxSlopeAngle are ignored entirely, so stairs act only
					// as walkable slopes, never as walls.
					if (!(slopeAngle > maxSlopeAngle && hit.transform.CompareTag("Stairs")))
					{
						CheckIfIsGoo(hit);

						// Only the lowest ray, at the foot, may start a climb.
						if (i == 0 && slopeAngle <= maxSlopeAngle)
						{
							// Hitting an upward slope while a descent adjustment is active, as in
							// a V-shaped dip, restores the unadjusted displacement before
							// climbing.
							if (collisions.descendingSlope)
							{
								collisions.descendingSlope = false;
								velocity = collisions.velocityOld;
							}

							float distanceToSlopeStart = 0;
							// On a new slope, the gap up to its foot is removed before climbing
							// and added back afterwards. For example, with x 0.5, hit distance 0.2
							// and skin 0.015, the gap is 0.185: 0.315 is climbed along the slope
							// and 0.185 is moved flat.
							if (slopeAngle != collisions.slopeAngleOld && (Mathf.Abs(velocity.x) > 0))
							{
								distanceToSlopeStart = hit.distance - skinWidth;
								velocity.x -= (distanceToSlopeStart) * directionX;
							}

							if (!collisions.above)
							{
								ClimbSlope(ref velocity, slopeAngle, hit.normal, jumpedOnSlope, antiGravity);
							}

							velocity.x += distanceToSlopeStart * directionX;
						}

						// Blocking applies when the surface is too steep or no climb is in
						// progress; stairs never block sideways.
						if (!collisions.climbingSlope || slopeAngle > maxSlopeAngle)
						{
							if (!hit.transform.CompareTag("Stairs"))
							{
								// Clipping to the hit and shortening rayLength means later rays
								// can only report nearer obstacles.
								velocity.x = (hit.distance - skinWidth) * directionX;
								rayLength = hit.distance;

								// Keeps the rise consistent with the clipped run on the slope;
								// dir.y flips the sign under reversed gravity.
								if (collisions.climbingSlope)
									velocity.y = Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(velocity.x) * dir.y;

								collisions.left = directionX == -1;
								collisions.right = directionX == 1;
							}
						}
					}
				}
			}
		}

		//extra wall collisions check

		if (slopeSensitive && !collisions.climbingSlope)
		{
			// A thin box nearly as tall as the body is cast from the collider centre, catching
			// walls the corner rays miss. Because it starts at the centre, half the width is
			// subtracted from the hit distance.
			float playerHeight = bounds.size.y - 0.045f;
			float rayDistance = bounds.extents.x + Mathf.Abs(velocity.x) + skinWidth;
			float castOffset = boxCollider.offset.y;
			Vector2 boxDim = new Vector2(skinWidth, playerHeight);

			RaycastHit2D hit = Physics2D.BoxCast(rb.position + dir * castOffset, boxDim, 0f, Vector2.right * directionX, rayDistance, collisionMask);
			if (hit && !IsPlatformTag(hit) && hit.distance > 0)
			{
				velocity.x = (hit.distance - bounds.extents.x - skinWidth) * directionX;
				collisions.left = directionX == -1;
				collisions.right = directionX == 1;
			}
		}
	}

	void VerticalCollisions(ref Vector2 velocity, bool antiGravity)
	{
		Vector2 dir = (!antiGravity) ? Vector2.up : Vector2.down;
		// directionY is relative to gravity: -1 means moving toward the floor, whichever way the
		// floor is.
		float directionY = Mathf.Sign(velocity.y * dir.y);
		float rayLength = Mathf.Abs(velocity.y) + skinWidth;

		for (int i = 0; i < verticalRayCount; i++)
		{
			Vector2 rayOrigin = ((directionY * dir.y == -1) ? raycastOrigins.bottomLeft : raycastOrigins.topLeft);
			// Shifting by velocity.x tests the spot where the horizontal pass will leave the body.
			rayOrigin += Vector2.right * (verticalRaySpacing * i + velocity.x);
			RaycastHit2D hit = Physics2D.Raycast(rayOrigin, dir * directionY, rayLength, collisionMask);

			Debug.DrawRay(rayOrigin, dir * directionY * rayLength, Color.red);

			if (hit)
			{
				// Platform tags only stop movement toward the floor, so the body can pass through
				// them from the other side.
				if ((!hit.transform.CompareTag("One-sided")) || directionY == -1)
				{
					if ((!hit.transform.CompareTag("Stairs")) || directionY == -1)
					{
						if ((!hit.transform.CompareTag("One-way-Platform")) || directionY == -1)
						{
							CheckIfIsGoo(hit);
							float slopeAngle = Vector2.Angle(hit.normal, dir);
							float cVelocity = (hit.distance - skinWidth) * directionY * dir.y;

							// Once an earlier ray has set above, later rays may only write a
							// non-positive value.
							if (!collisions.above || cVelocity <= 0)
							{
								velocity.y = cVelocity;
							}

							rayLength = hit.distance;

							if (collisions.climbingSlope && !collisions.above)
							{
								// While climbing, a clipped rise is turned back into run: x = y /
								// tan(angle).
								velocity.x = velocity.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(velocity.x);
							}
							// Grounded requires moving toward the floor, not sliding down a steep
							// slope, and either a walkable surface or an earlier grounding this
							// frame, such as from ClimbSlope.
							collisions.below = directionY == -1 && !collisions.slidingDownMaxSlope && (slopeAngle <= maxSlopeAngle || collisions.below);
							collisions.above = directionY == 1;

							// Climbing into a ceiling stops all motion for the frame.
							if (collisions.above && collisions.climbingSlope)
							{
								velocity.x = 0;
								velocity.y = 0;
							}
						}
					}
				}
			}
		}

		// While climbing, a sideways ray from the raised position detects a change of slope angle
		// ahead and stops the run at its start, so the next frame climbs the new angle.
		if (collisions.climbingSlope && !collisions.above)
		{
			float directionX = Mathf.Sign(velocity.x);
			rayLength = Mathf.Abs(velocity.x) + skinWidth;
			Vector2 rayOrigin;
			if (!antiGravity)
				rayOrigin = ((directionX == -1) ? raycastOrigins.bottomLeft : raycastOrigins.bottomRight) + Vector2.up * velocity.y;
			else
				rayOrigin = ((directionX == -1) ? raycastOrigins.topLeft : raycastOrigins.topRight) + Vector2.up * velocity.y;
			RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * directionX, rayLength, collisionMask);
			if (hit)
			{
				float slopeAngle = Vector2.Angle(hit.normal, dir);
				if (slopeAngle != collisions.slopeAngle)
				{
					velocity.x = (hit.distance - skinWidth) * directionX;
					collisions.slopeAngle = slopeAngle;
					collisions.slopeNormal = hit.normal;
				}
			}
		}

		//SLOPE CHECK
		if (slopeSensitive)
		{
			// This ray starts at mid height on the facing side and points away from the floor.
			Vector2 sideOrigin;
			if (!antiGravity)
			{
				sideOrigin = (collisions.faceDir == 1) ? raycastOrigins.topRight : raycastOrigins.topLeft;
				sideOrigin.y -= bounds.extents.y;
			}
			else
			{
				sideOrigin = (collisions.faceDir == 1) ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
				sideOrigin.y += bounds.extents.y;
			}

			float distanceY = Mathf.Abs(velocity.y);
			RaycastHit2D sideHit = Physics2D.Raycast(sideOrigin, dir, bounds.extents.y + .03f + distanceY, collisionMask);

			if (sideHit)
			{
				// A solid hit there while on a slope and facing uphill, against the sign of the
				// slope normal's x, is reported as a wall on the facing side.
				if (!sideHit.transform.CompareTag("One-sided") && !sideHit.transform.CompareTag("Stairs") && !sideHit.transform.CompareTag("One-way-Platform") && collisions.slopeAngle != 0 && collisions.faceDir != Mathf.Sign(collisions.slopeNormal.x))
				{
					switch (collisions.faceDir)
					{
						case -1: collisions.left = true; break;
						case 1: collisions.right = true; break;
					}
				}
			}

			//EXTRA SLOPE CHECK (for making movement smoother when is moving down a slope)
			if (((velocity.y < 0 && !antiGravity) || (velocity.y > 0 && antiGravity)) && !collisions.descendingSlope && !collisions.slidingDownMaxSlope)
				if (player == null || (player != null && player.CanGetUp()))
				{
					float castDistance = boxCollider.bounds.extents.y - skinWidth;
					float castOffset = boxCollider.offset.y;
					float castLength = Mathf.Clamp(Mathf.Abs(velocity.y) + castDistance, castDistance, float.PositiveInfinity);
					Vector2 boxDim = new Vector2(bounds.size.x, skinWidth);

					RaycastHit2D hit = Physics2D.BoxCast(rb.position + (dir * castOffset), boxDim, 0f, -dir, castLength, collisionMask);
					if (hit)
					{
						if (!hit.transform.CompareTag("One-sided") && !hit.transform.CompareTag("Stairs") && !hit.transform.CompareTag("One-way-Platform"))
						{
							// The thin box starts at the collider centre, so its hit distance
							// beyond half the height becomes the drop. For example, with
							// castDistance 0.485, a hit at 0.6 and skin 0.015, y is -0.13 under
							// normal gravity.
							velocity.y = (castDistance - hit.distance - skinWidth) * dir.y;
							if (collisions.slopeAngle != 0)
								velocity.x = velocity.y / Mathf.Tan(collisions.slopeAngle * Mathf.Deg2Rad) * Mathf.Sign(velocity.x);
							collisions.below = true;
						}
					}
				}
		}
	}

	/// <summary>
	/// Spends the horizontal distance along the slope. At 45° with a distance of 0.2, this gives x
	/// and y of about 0.141 each. A body already rising faster, as in a jump, keeps its own y.
	/// </summary>
	void ClimbSlope(ref Vector2 velocity, float slopeAngle, Vector2 slopeNormal, bool jumpedOnSlope, bool antiGravity)
	{
		if (!jumpedOnSlope)
		{
			float gravitySign = (antiGravity) ? -1 : 1;
			float moveDistance = Mathf.Abs(velocity.x);
			float climbVelocityY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance * gravitySign;
			if ((velocity.y <= climbVelocityY && gravitySign == 1) || (velocity.y >= climbVelocityY && gravitySign == -1))
			{
				velocity.y = climbVelocityY;
				velocity.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * Mathf.Sign(velocity.x);
				collisions.below = true;
				collisions.climbingSlope = true;
				collisions.slopeAngle = slopeAngle;
				collisions.slopeNormal = slopeNormal;
			}
		}
	}

	void DescendSlope(ref Vector2 velocity, bool antiGravity)
	{
		// Two world-downward rays from the bottom corners; if exactly one reaches ground, the body
		// is on the edge of a possible steep slope.
		RaycastHit2D maxSlopeHitLeft = Physics2D.Raycast(raycastOrigins.bottomLeft, Vector2.down, Mathf.Abs(velocity.y) + skinWidth, collisionMask);
		RaycastHit2D maxSlopeHitRight = Physics2D.Raycast(raycastOrigins.bottomRight, Vector2.down, Mathf.Abs(velocity.y) + skinWidth, collisionMask);

		Vector2 dir = (!antiGravity) ? Vector2.up : Vector2.down;

		if (maxSlopeHitLeft ^ maxSlopeHitRight)
		{
			SlideDownMaxSlope(maxSlopeHitLeft, ref velocity);
			SlideDownMaxSlope(maxSlopeHitRight, ref velocity);
		}

		if (!collisions.slidingDownMaxSlope)
		{
			float directionX = Mathf.Sign(velocity.x);
			Vector2 rayOrigin;
			if (!antiGravity)
				rayOrigin = (directionX == -1) ? raycastOrigins.bottomRight : raycastOrigins.bottomLeft;
			else
				rayOrigin = (directionX == -1) ? raycastOrigins.topRight : raycastOrigins.topLeft;

			RaycastHit2D hit = Physics2D.Raycast(rayOrigin, -dir, Mathf.Infinity, collisionMask);

			if (hit)
			{
				float slopeAngle = Vector2.Angle(hit.normal, dir);
				if (slopeAngle != 0 && slopeAngle <= maxSlopeAngle)
				{
					// The normal leaning in the direction of motion means the body is moving
					// downhill.
					if (Mathf.Sign(hit.normal.x) == directionX)
					{
						// Descends only if the ground is within the drop the slope makes over this
						// run, tan(angle) times |x|.
						if (hit.distance - skinWidth <= Mathf.Tan(slopeAngle * Mathf.Deg2Rad) * Mathf.Abs(velocity.x))
						{
							float moveDistance = Mathf.Abs(velocity.x);
							float descendVelocityY = Mathf.Sin(slopeAngle * Mathf.Deg2Rad) * moveDistance;
							velocity.x = Mathf.Cos(slopeAngle * Mathf.Deg2Rad) * moveDistance * Mathf.Sign(velocity.x);
							velocity.y -= descendVelocityY * dir.y;

							collisions.slopeAngle = slopeAngle;
							collisions.descendingSlope = true;
							collisions.below = true;
							collisions.slopeNormal = hit.normal;
						}
					}
				}
			}
		}
	}

	void SlideDownMaxSlope(RaycastHit2D hit, ref Vector2 velocity)
	{
		if (hit)
		{
			float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
			if (slopeAngle > maxSlopeAngle)
			{
				// Pushes the body sideways off a slope steeper than maxSlopeAngle, in the
				// direction of the normal's x. The push adds to input that goes the same way and
				// replaces input that goes the other way.
				float moveDistance = (Mathf.Sign(hit.normal.x) * (Mathf.Abs(velocity.y) - hit.distance)) / Mathf.Tan(slopeAngle * Mathf.Deg2Rad);
				if (Mathf.Sign(velocity.x) == Mathf.Sign(moveDistance))
				{
					velocity.x += moveDistance;
				}
				else
				{
					velocity.x = moveDistance;
				}
				collisions.slopeAngle = slopeAngle;
				collisions.slidingDownMaxSlope = true;
				collisions.slopeNormal = hit.normal;
			}
		}
	}

	/// <summary>
	/// Rebuilt on every Move call; callers read it between calls. Only slopeAngleOld, faceDir and
	/// velocityOld carry over from the previous frame.
	/// </summary>
	public struct CollisionInfo
	{
		public bool above, below;
		public bool left, right;

		public bool climbingSlope;
		public bool descendingSlope;
		public bool slidingDownMaxSlope;

		public bool standingOnMovingPlatform;

		public float slopeAngle, slopeAngleOld;
		public Vector2 slopeNormal;
		public int faceDir;
		public Vector2 velocityOld;

		public void Reset()
		{
			above = below = false;
			left = right = false;
			climbingSlope = false;
			descendingSlope = false;
			slidingDownMaxSlope = false;

			standingOnMovingPlatform = false;

			slopeNormal = Vector2.zero;
			slopeAngleOld = slopeAngle;
			slopeAngle = 0f;
		}
	}
}
