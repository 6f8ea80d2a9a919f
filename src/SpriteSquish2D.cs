/*
 * Turns a Controller2D's collision flags into squash effects on a sprite each time UpdateSprite is
 * called, using SpriteSquishing for the animations. Flags remember contact, so a wall or ceiling
 * hit squishes once until that contact ends. A frame counter tracks time in the air to decide when
 * a landing squish plays and to set falling.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteSquish2D : MonoBehaviour {
  public ParticleSystem landSmoke;
  public Controller2D controller;
  public Transform sprite;

  public bool hitWall = false;
  public bool hitFloor = false;
  public bool hitCeiling = false;
  public bool falling;

  byte framesInAir;

  public void UpdateSprite() {
    if (controller == null) {
      // A missing controller is taken from an Enemy on the same object, and this call returns
      // without squishing, so effects begin on the next call.
      controller = GetComponent<Enemy>().controller;
      if (controller == null) {
        print("Enemy \"" + transform.name + "\" could not find a Controller2D component!");
      }

      return;
    }

    CheckWallSquishing();
    CheckFloorAndCeilingSquishing();
  }

  void CheckWallSquishing() {
    if (controller.collisions.left && !hitWall) {
      hitWall = true;
      SpriteSquishing.WallSquishLeft(sprite, 0.1f, 0.1f);
    }
    else if (controller.collisions.right && !hitWall) {
      hitWall = true;
      SpriteSquishing.WallSquishRight(sprite, 0.05f, 0.1f);
    }

    if (!controller.collisions.left && !controller.collisions.right && hitWall) {
      hitWall = false;
    }
  }

  bool isGrounded {
    get { return controller.collisions.below || controller.collisions.climbingSlope || controller.collisions.descendingSlope; }
  }

  void CheckFloorAndCeilingSquishing() {
    bool grounded = isGrounded;

    if (grounded) {
      // A landing squish needs at least three calls in the air, so a gap of one or two frames does
      // not trigger it.
      if (framesInAir > 2) {
        SpriteSquishing.FloorSquish(sprite.transform);
      }

      framesInAir = 0;
    }
    else if (framesInAir < 255) {
      framesInAir++;
    }

    falling = framesInAir > 2;

    if (!grounded && !hitCeiling && controller.collisions.above) {
      hitCeiling = true;
      SpriteSquishing.CeilingSquish(sprite.transform);
    }
    else if (grounded && hitCeiling && !controller.collisions.above) {
      hitCeiling = false;
    }
  }
}
