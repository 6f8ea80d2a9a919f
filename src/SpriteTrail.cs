/*
 * Spawns fading afterimages of a sprite at a set interval while playing is true, running on an MEC
 * coroutine. Each copy takes the source's sprite, flip, rotation and sorting layer, sits one
 * sorting order behind it, fades to clear over its lifetime, and is destroyed soon after through
 * SpriteTrail_Object. Play restarts the coroutine; Stop lets the loop end after its current wait.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using MEC;

public class SpriteTrail {
  public bool playing;
  CoroutineHandle trail;

  IEnumerator<float> _DoSpriteTrail(Transform transform, SpriteRenderer spriteRenderer, float timeBetween, float lifetime) {
    while (playing) {
      // Make a new sprite gameobject
      GameObject gameObject = new GameObject("Sprite Trail") {
        transform = {
          position = transform.position,
          rotation = spriteRenderer.transform.rotation
        }
      };

      // Add the trail component to the game object
      SpriteRenderer newSpriteRenderer = gameObject.AddComponent<SpriteRenderer>();
      newSpriteRenderer.sprite = spriteRenderer.sprite;
      newSpriteRenderer.color = new Color(1, 1, 1, 0.9f);
      newSpriteRenderer.flipX = spriteRenderer.flipX;

      newSpriteRenderer.sortingLayerName = spriteRenderer.sortingLayerName;
      // One order lower, so the afterimage draws behind the live sprite.
      newSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder - 1;

      // Activate tween animation
      newSpriteRenderer.DOColor(new Color(1, 1, 1, 0), lifetime).SetEase(Ease.InOutBounce);
      // Destruction comes 0.05 s after the fade ends, so the copy is fully clear when it is
      // removed.
      gameObject.AddComponent<SpriteTrail_Object>().DestroyAfter(lifetime + 0.05f);

      yield return Timing.WaitForSeconds(timeBetween);
    }
  }

  public void Play(Transform transform, SpriteRenderer spriteRenderer, float timeBetween, float lifetime) {
    playing = true;
    // Killing the old handle first means a second Play does not leave two trails running.
    Timing.KillCoroutines(trail);
    trail = Timing.RunCoroutine(_DoSpriteTrail(transform, spriteRenderer, timeBetween, lifetime));
  }

  public void Stop() {
    playing = false;
  }
}

public class SpriteTrail_Object : MonoBehaviour {
  public void DestroyAfter(float t = 0) {
    Destroy(gameObject, t);
  }
}
