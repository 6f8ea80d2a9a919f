/*
 * Extension methods that play squash tweens on a sprite Transform and bring it back to unit scale
 * and its resting local position. The first squish of a Transform records that position in a
 * shared dictionary, and each later squish snaps back to it before starting, so repeated squishes
 * do not move the sprite's rest point. Most effects scale and move it, then append a tween back to
 * unit scale and the recorded position. Reset empties the dictionary, and positions are recorded
 * again on the next squish.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public static class SpriteSquishing {
  /// <summary>
  /// One entry per Transform squished since the last Reset, holding its resting local position.
  /// </summary>
  static Dictionary<Transform, Vector2> localPositions = new Dictionary<Transform, Vector2>();

  public static void Reset() {
    localPositions.Clear();
  }

  static Vector2 StoreTransformOnInitialCallback(ref Transform transform) {
    if (!localPositions.TryGetValue(transform, out Vector2 initialPosition)) {
      localPositions.Add(transform, transform.localPosition);
    }
    else {
      // Restoring the recorded position first makes the returned value the resting position, not
      // wherever an earlier tween left the sprite.
      transform.localPosition = initialPosition;
    }

    return transform.localPosition;
  }

  /// <summary>
  /// Append starts a new step after the squish, and Join runs the move alongside it, so scale and
  /// position return together.
  /// </summary>
  static void AppendResetScaleAndLocalPosition(ref Sequence sequence, Transform transform, float resetSpeed, float amount) {
    sequence.Append(transform.DOScale(Vector3.one, resetSpeed));
    // The transform must already be in the dictionary, which each caller ensures through
    // StoreTransformOnInitialCallback.
    sequence.Join(transform.DOLocalMove(localPositions[transform], resetSpeed));
  }

  static void SquishSpriteOnWall(ref Transform transform, float squishSpeed, float resetSpeed, float amount, int squishDir) {
    var initialPosition = StoreTransformOnInitialCallback(ref transform);
    var sequence = DOTween.Sequence();

    sequence.Join(transform.DOScale(new Vector3(0.8f * amount, 1.2f * amount, 1), squishSpeed));
    // squishDir sets the sideways push: a left wall passes 1 and shifts x by -0.1 times amount, a
    // right wall passes -1 and shifts by +0.1; both lift by 0.2.
    sequence.Join(transform.DOLocalMove(initialPosition + (new Vector2(-0.1f * squishDir * amount, 0.2f)), squishSpeed));

    AppendResetScaleAndLocalPosition(ref sequence, transform, resetSpeed, amount);
  }

  public static Transform WallSquishLeft(this Transform transform, float squishSpeed = 0.1f, float resetSpeed = 0.1f, float amount = 1) {
    SquishSpriteOnWall(ref transform, squishSpeed, resetSpeed, amount, 1);

    return transform;
  }

  public static Transform WallSquishRight(this Transform transform, float squishSpeed = 0.05f, float resetSpeed = 0.1f, float amount = 1) {
    SquishSpriteOnWall(ref transform, squishSpeed, resetSpeed, amount, -1);

    return transform;
  }

  static void GroundSquish(Transform transform, float squishSpeed, float resetSpeed, float amount, int squishDir) {
    var initialPosition = StoreTransformOnInitialCallback(ref transform);
    var sequence = DOTween.Sequence();

    sequence.Join(transform.DOScale(new Vector3(1.4f * amount, 0.6f * amount, 1), squishSpeed));
    // Floor passes 1 and drops 0.2 times amount, ceiling passes -1 and rises the same; with amount
    // 1 the scale goes to 1.4 by 0.6.
    sequence.Join(transform.DOLocalMoveY(initialPosition.y - (0.2f * squishDir * amount), squishSpeed));

    AppendResetScaleAndLocalPosition(ref sequence, transform, resetSpeed, amount);
  }

  public static Transform FloorSquish(this Transform transform, float squishSpeed = 0.05f, float resetSpeed = 0.1f, float amount = 1) {
    GroundSquish(transform, squishSpeed, resetSpeed, amount, 1);

    return transform;
  }

  public static Transform CeilingSquish(this Transform transform, float squishSpeed = 0.05f, float resetSpeed = 0.1f, float amount = 1) {
    GroundSquish(transform, squishSpeed, resetSpeed, amount, -1);

    return transform;
  }

  public static Transform JumpSquish(this Transform transform, float resetSpeed = 0.2f, float amount = 1) {
    StoreTransformOnInitialCallback(ref transform);

    // Scale is set at once, then eased back to one; position is only restored, not moved.
    transform.localScale = new Vector3(0.95f * amount, 1.55f * amount, 1);
    transform.DOScale(Vector3.one, resetSpeed);

    return transform;
  }

  public static Transform TurnSquish(this Transform transform, bool fromBelow = true, float squishSpeed = 0.08f, float resetSpeed = 0.05f, float amount = 1) {
    // fromBelow true lifts the sprite 0.2 and false lowers it 0.2, while the squish scale stays
    // fixed at 0.8 by 1.2.
    int squishDir = fromBelow ? 1 : -1;

    var initialPosition = StoreTransformOnInitialCallback(ref transform);
    var sequence = DOTween.Sequence();

    sequence.Join(transform.DOScale(new Vector3(0.8f, 1.2f, 1), squishSpeed));
    sequence.Join(transform.DOLocalMoveY(initialPosition.y + (0.2f * squishDir), squishSpeed));

    AppendResetScaleAndLocalPosition(ref sequence, transform, resetSpeed, amount);

    return transform;
  }

  public static Transform SquishSpriteOnStomp(this Transform transform, float squishSpeed = 0.05f, float resetSpeed = 0.1f, float amount = 1) {
    var initialPosition = StoreTransformOnInitialCallback(ref transform);
    var sequence = DOTween.Sequence();

    // The strongest flattening here, 1.6 by 0.4, with a 0.4 drop below the resting position.
    sequence.Join(transform.DOScale(new Vector3(1.6f, 0.4f, 1), squishSpeed));
    sequence.Join(transform.DOLocalMoveY(initialPosition.y - 0.4f, squishSpeed));

    AppendResetScaleAndLocalPosition(ref sequence, transform, resetSpeed, amount);

    return transform;
  }
}
