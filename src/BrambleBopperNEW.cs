/*
 * Builds a plant enemy as a chain of one-unit stalk segments laid along waypoints. On spawn, it
 * grows the segments one at a time while a head follows the newest one, then a root pops out near
 * the end. When killed, the root travels along the path and the segments scatter. Start converts
 * the waypoints to world space and gives each template a random particle. It then resets the root
 * and calls Generate, which fills parallel per-segment lists that later code reads by index.
 * SpawnEnemy runs PlayAnimations, which starts Dampen and RootAppear. OnKill disables the
 * colliders, completes the root tweens and runs RootTravelToHeadOnDeath, which ends in
 * DeathParticles.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;
using Quaternion = UnityEngine.Quaternion;
using Random = UnityEngine.Random;

public class BrambleBopperNEW : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Set once by OnKill. PlayAnimations and its per-segment wait both stop when it is true.
    /// </summary>
    [HideInInspector]
    public bool dead;
    /// <summary>
    /// Read by the root trigger before it reacts. It is set by ResetRoot for instantSpawn, or by
    /// _RootAppear 0.15 s after the root pops.
    /// </summary>
    [HideInInspector]
    public bool canDamage;
    /// <summary>
    /// Keeps PlayAnimations from calling RootAppear more than once.
    /// </summary>
    [HideInInspector]
    public bool rootAnimPlayed;

    [Header("Main")]
    public bool instantSpawn;
    public bool canJumpOn;
    public bool invincible;
    /// <summary>
    /// Offsets from the object's position at Start. Each leg gets one segment per whole unit of
    /// distance. For example, (0,3) then (2,3) gives three upward segments, then two rightward
    /// ones, the first of which is a corner.
    /// </summary>
    public Vector2[] waypoints;
    /// <summary>
    /// Growth slows over this many final segments. With 10 segments and 6, Dampen starts at index 4
    /// and the root appears at index 7. The start check compares floats, so it only matches when
    /// Count minus this value is whole.
    /// </summary>
    public float dampenAtSegment = 6;
    [HideInInspector]
    public float growSpeed = 4f;

    // dampening variables
    private float easeAmount = 0.5f;
    private float easeThreshold = 0.05f;

    // head stuff
    private float headOffset = 0.25f;
    private CircleCollider2D headCollision;
    private ParticleSystem headPoof;
    private SpriteRenderer headSprite;

    /// <summary>
    /// Kept so OnKill can complete them, putting the root at full scale and its local origin before
    /// it moves.
    /// </summary>
    private Tweener rootScale;
    private Tweener rootMove;

    [Header("Object references")]
    [SerializeField] private GameObject[] stalkPieces;
    [SerializeField] private GameObject[] staticColliders;
    [SerializeField] private GameObject corner;
    [SerializeField] private GameObject head;
    [SerializeField] private GameObject root;
    [SerializeField] private GameObject body;
    [SerializeField] private Transform stalkParticleContainer;
    [SerializeField] private ParticleSystem dirtParticle;

    private float defaultGrowSpeed;
    /// <summary>
    /// Parallel lists filled in Generate order, so index i refers to the same segment in every
    /// list.
    /// </summary>
    private List<Animator> stalkAnimators = new List<Animator>();
    private List<Vector2> directions = new List<Vector2>();
    private Vector2[] globalWaypoints;
    private List<ParticleSystem> stalkParticles = new List<ParticleSystem>();
    private List<SpriteRenderer> stalkSprites = new List<SpriteRenderer>();
    private List<BoxCollider2D> colliders = new List<BoxCollider2D>();

    /// <summary>
    /// Written by PlayAnimations and read each frame by Dampen to detect when growth moves to the
    /// next segment.
    /// </summary>
    private Animator currentStalkAnim;
    private AudioSource growSound;
    /// <summary>
    /// True while PlayAnimations runs; Dampen loops only while it is set.
    /// </summary>
    private bool animating;
    #endregion

    #region Setup
    private void Start()
    {
        defaultGrowSpeed = growSpeed;

        headCollision = head.GetComponent<CircleCollider2D>();
        headPoof = head.GetComponentInChildren<ParticleSystem>();
        headSprite = head.GetComponent<SpriteRenderer>();

        // Computed once, so moving the object after Start does not move the path.
        globalWaypoints = new Vector2[waypoints.Length];

        for (int i = 0; i < waypoints.Length; i++)
        {
            globalWaypoints[i] = transform.position.ToVector2() + waypoints[i];
        }

        for (int i = 0; i < stalkPieces.Length; i++)
        {
            CloneStalkParticleToObject(stalkPieces[i]);
        }
        // Generate reads a ParticleSystem from every clone, so both templates need one before any
        // cloning.
        CloneStalkParticleToObject(corner);

        ResetRoot();
        Generate();
    }

    private void CloneStalkParticleToObject(GameObject stalk)
    {
        // Integer Random.Range excludes its maximum, so any child index from 0 to childCount-1 can
        // be picked.
        Instantiate(stalkParticleContainer.GetChild(Random.Range(0, stalkParticleContainer.childCount)).gameObject, stalk.transform);
    }

    public void SpawnEnemy()
    {
        // With no waypoints, Generate made no segments and there is nothing to grow.
        if (waypoints.Length > 0)
        {
            Timing.RunCoroutine(PlayAnimations().CancelWith(gameObject));
        }
    }
    #endregion

    #region Death Sequence
    public void OnKill()
    {
        if (!dead)
        {
            dead = true;
            headCollision.enabled = false;
            // Entries can already be destroyed (_RootAppear destroys the first collider), hence
            // the Unity null check.
            foreach (var collider in colliders)
            {
                if (collider)
                {
                    collider.enabled = false;
                }
            }
            foreach (var collider in staticColliders)
            {
                collider.SetActive(false);
            }

            rootMove.Kill(true);
            rootScale.Kill(true);

            Timing.RunCoroutine(RootTravelToHeadOnDeath().CancelWith(gameObject));
        }
    }

    private IEnumerator<float> RootTravelToHeadOnDeath()
    {
        var dyingSound = AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, "BrambleBopperDying", root.transform.position, null);

        for (var i = 0; i < globalWaypoints.Length; i++)
        {
            var waypoint = globalWaypoints[i];
            // The last target is pulled back one unit along the final direction so the root stops
            // on the last segment. For example, (2,3) reached moving right becomes (1,3).
            if (i == globalWaypoints.Length - 1)
            {
                waypoint -= directions[directions.Count - 1];
            }

            var dist = Vector2.Distance(root.transform.position, waypoint);
            // Moves at a constant 20 units per second, so a 5-unit leg takes 0.25 s. Each leg
            // waits for the previous one to finish.
            var move = root.transform.DOMove(waypoint, dist / 20f).SetEase(Ease.Linear);
            yield return Timing.WaitUntilDone(move.WaitForCompletion(true));
        }

        if(dyingSound != null)
        {
            dyingSound.Stop();
        }

        var duration = 0.7f;
        for (var i = 0; i < stalkSprites.Count; i++)
        {
            var stalk = stalkSprites[i].transform;
            // Sideways drift is 0.3 to 1.6 units in a random direction. The drop is 2.4 to 3.6
            // units below the start.
            var spread = Random.Range(0.05f, 0.2f);
            var dirMultiplier = Random.Range(0, 1f) > 0.5f ? 1 : -1;
            var dest = new Vector2(stalk.position.x - spread * dirMultiplier * Random.Range(6f, 8f), stalk.position.y - 2f - spread * 8f);

            var seq = DOTween.Sequence();
            var jump = stalk.DOMoveY(stalk.transform.position.y + 0.8f, duration / 2.3f).SetEase(Ease.InOutSine);
            var fall = stalk.DOMoveY(dest.y, duration / 1.75f).SetEase(Ease.InSine);
            seq.Join(jump);
            // The 0.30 s hop followed by the 0.4 s fall totals 0.7 s, matching the sideways move
            // and rotation. The fade covers the second half.
            seq.Append(fall);
            seq.Play();

            stalk.DOMoveX(dest.x, duration).SetEase(Ease.InSine);
            stalk.DORotate(new Vector3(0, 0, Random.Range(45f, 180f) * dirMultiplier), duration).SetEase(Ease.InSine);
            stalkSprites[i].DOColor(new Color(0, 0, 0, 0), duration * 0.5f).SetDelay(duration * 0.5f);
        }
        // Runs right after the scatter tweens start, not after they finish.
        DeathParticles();
    }

    private void DeathParticles()
    {
        root.SetActive(false);
        headSprite.enabled = false;

        headPoof.Emit(20);
        AudioManager.instance.PlaySound(SoundEffects.Enemies, "BrambleBopperDeath");

        for (int i = 0; i < stalkParticles.Count; i++)
        {
            // Unparented so the emitted particles outlive the body, which is destroyed 3 s later,
            // after the 0.7 s scatter.
            stalkParticles[i].transform.SetParent(null);
            stalkParticles[i].Emit(2);
            Destroy(stalkParticles[i].gameObject, 1f);
        }
        Destroy(body, 3);
    }
    #endregion

    #region Stalk generation & appear animations
    /// <summary>
    /// Only sets the sprite flips; the rotation is applied by the caller.
    /// </summary>
    private void RotateCorner(GameObject stalk, bool flipX, bool flipY)
    {
        SpriteRenderer stalkSprite = stalk.GetComponent<SpriteRenderer>();
        stalkSprite.flipX = flipX;
        stalkSprite.flipY = flipY;
    }

    private void ResetRoot()
    {
        if (instantSpawn)
        {
            canDamage = true;
            rootAnimPlayed = true;
        }

        // An invincible root is removed entirely. Otherwise, unless instantSpawn, it is hidden at
        // zero scale slightly below its origin, ready for RootAppear to grow it.
        if (invincible)
        {
            Destroy(root);
        }
        else if (!instantSpawn)
        {
            root.SetActive(false);
            root.transform.localScale = Vector2.zero;
            root.transform.localPosition = new Vector2(0, -0.1f);
        }
    }

    private void RootAppear()
    {
        dirtParticle.Stop();
        rootAnimPlayed = true;

        if(growSound != null)
        {
            // Removes the SetAudioVolumeSurround component from the grow sound's object, then
            // fades the sound out over 0.5 s.
            Destroy(growSound.gameObject.GetComponent<SetAudioVolumeSurround>());
            growSound.DOFade(0f, 0.5f).SetEase(Ease.Linear);
        }

        // Without a root, nothing pops out and _RootAppear never runs, so canDamage is not set on
        // this path.
        if (!invincible)
        {
            AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, "BrambleBopperRootPop", transform.position);
            rootScale = root.transform.DOScale(1f, 0.5f);
            rootMove = root.transform.DOLocalMove(Vector2.zero, 0.5f);
            root.SetActive(true);

            Timing.RunCoroutine(_RootAppear().CancelWith(gameObject));
        }
    }

    private IEnumerator<float> _RootAppear()
    {
        yield return Timing.WaitForSeconds(0.15f);
        // After 0.15 s, the first segment's box collider is destroyed for enemies that can be
        // jumped on, then damage is enabled.
        if (canJumpOn || invincible)
        {
            Destroy(colliders[0]);
        }
        canDamage = true;
    }

    /// <summary>
    /// Walks each leg from the previous point. The segment count truncates the distance, so a
    /// 2.7-unit leg gets 2 segments, and the leftover fraction shifts the later segments.
    /// </summary>
    private void Generate()
    {
        Vector2 lastWaypoint = transform.position;
        Vector2 currentPos = transform.position;
        int rot = 0;
        for (int i = 0; i < globalWaypoints.Length; i++)
        {
            Vector2 waypoint = globalWaypoints[i];
            Vector2 dir = (waypoint - lastWaypoint).normalized;
            int count = (int)Vector2.Distance(lastWaypoint, waypoint);
            // 90 minus the direction angle gives 0 for up, 90 for right, -90 for left and 180 for
            // down.
            int newRot = (int)(90 - Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);

            for (int j = 0; j < count; ++j)
            {
                GameObject stalk;
                // The first segment of every leg after the first is a corner, rotated by the
                // previous leg's angle. Its flips depend on the turn: up then right has no flip,
                // up then left flips X, and left then up flips both. Other turns keep the default
                // flips.
                if (j == 0 && i > 0)
                {
                    stalk = Instantiate(corner, transform);
                    stalk.transform.rotation = Quaternion.Euler(0, 0, rot);

                    if ((rot == 0 && newRot < 0) || (rot == 180 && newRot > 0))
                    {
                        RotateCorner(stalk, true, false);
                    }
                    else if ((rot == 0 && newRot > 0) || (rot == 180 && newRot < 0))
                    {
                        RotateCorner(stalk, false, false);
                    }
                    else if ((rot == -90 && newRot == 0) || (rot == 90 && newRot == 180))
                    {
                        RotateCorner(stalk, true, true);
                    }
                }
                else
                {
                    stalk = Instantiate(stalkPieces[0], transform);
                    stalk.transform.rotation = Quaternion.Euler(0, 0, newRot);

                    // Horizontal straight segments are flipped vertically.
                    if(newRot == 90 || newRot == -90)
                    {
                        stalk.GetComponent<SpriteRenderer>().flipY = true;
                    }

                    if(i == 0 & j == 0)
                    {
                        stalk.GetComponent<BrambleBopperDamage>().isFirstSegment = true;
                    }
                }

                stalk.transform.position = currentPos;
                // Segments stay hidden until PlayAnimations reveals them, unless instantSpawn.
                stalk.gameObject.SetActive(instantSpawn);

                var particle = stalk.GetComponentInChildren<ParticleSystem>(true);
                // Sets a fixed world rotation for the particle whatever the segment's rotation.
                particle.transform.rotation = Quaternion.Euler(-90f, 90f, 0);

                stalkParticles.Add(particle);
                stalkAnimators.Add(stalk.GetComponent<Animator>());
                stalkSprites.Add(stalk.GetComponent<SpriteRenderer>());
                directions.Add(dir);
                colliders.Add(stalk.GetComponent<BoxCollider2D>());

                // Every segment is exactly one unit long in its leg's direction.
                currentPos += dir;
            }
            lastWaypoint = waypoint;
            rot = newRot;
        }

        if (instantSpawn)
        {
            head.transform.position = stalkAnimators[stalkAnimators.Count - 1].transform.position.ToVector2() + directions[directions.Count - 1] * headOffset;
            var rotation = GetHeadRotation(directions[directions.Count - 1]);
            head.transform.rotation = Quaternion.Euler(0, 0, rotation);
        }
    }

    /// <summary>
    /// The negation of Generate's angle: 0 for up, -90 for right, 90 for left, -180 for down.
    /// </summary>
    private int GetHeadRotation(Vector2 direction)
    {
        return -(int)(90 - Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
    }

    /// <summary>
    /// For x from 0 to 1, returns an S-curve x^z/(x^z+(1-x)^z) with z = 1.5, giving 0 at 0, 0.5 at
    /// 0.5 and 1 at 1.
    /// </summary>
    private float EaseValue(float x)
    {
        var z = easeAmount + 1;
        return Mathf.Pow(x, z) / (Mathf.Pow(x, z) + Mathf.Pow(1 - x, z));
    }

    /// <summary>
    /// Counts finished segments plus the current animation's normalizedTime as progress, then
    /// scales growSpeed by one minus its eased fraction. With default 4 and dampenAtSegment 6,
    /// three segments in gives 0.5 and growSpeed 2. The clamp floor is 0.01 of default; for 4 that
    /// is 0.04, below easeThreshold, so the loop can stop.
    /// </summary>
    private IEnumerator<float> Dampen()
    {
        float totalNormalizedTime = 0;
        float currentNormalizedTime = 0;

        var lastAnim = currentStalkAnim;

        while (animating)
        {
            if (growSpeed > 0)
            {
                currentStalkAnim.speed = growSpeed;
            }

            if (currentStalkAnim == lastAnim)
            {
                totalNormalizedTime = currentNormalizedTime + currentStalkAnim.GetCurrentAnimatorStateInfo(0).normalizedTime;
            }
            else
            {
                // On a new segment, the count advances but the total is not updated until the next
                // frame.
                currentNormalizedTime++;
                lastAnim = currentStalkAnim;
            }

            var frac = (totalNormalizedTime + Time.deltaTime) / dampenAtSegment;

            var value = Mathf.Clamp((1 - EaseValue(frac)), 0.01f, 1f);
            growSpeed = defaultGrowSpeed * value;
            if (growSpeed < easeThreshold)
            {
                break;
            }

            yield return Timing.WaitForOneFrame;
        }
    }

    private IEnumerator<float> PlayAnimations()
    {
        animating = true;
        dirtParticle.Play();

        growSound = AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, "BrambleBopperGrow", transform.position);

        for (int i = 0; i < stalkAnimators.Count && !dead; ++i)
        {
            var stalkAnim = stalkAnimators[i];
            stalkAnim.gameObject.SetActive(true);
            stalkAnim.enabled = true;

            stalkAnim.speed = growSpeed;
            stalkAnim.Play("Grow");
            // Each segment pops from 1.5 to normal scale over 0.25 s while its Grow animation
            // plays.
            stalkAnim.transform.localScale = Vector3.one * 1.5f;
            stalkAnim.transform.DOScale(1f, 0.25f);

            var rot = -(int)(90 - Mathf.Atan2(directions[i].y, directions[i].x) * Mathf.Rad2Deg);
            head.transform.DORotate(new Vector3(0, 0, rot), 0.1f);
            var headPos = stalkAnim.transform.position.ToVector2() + directions[i] * headOffset;

            if (stalkAnim.transform.name != "Corner")
            {
                head.transform.position = headPos;
            }
            currentStalkAnim = stalkAnim;

            if (i == stalkAnimators.Count - dampenAtSegment)
            {
                Timing.RunCoroutine(Dampen().CancelWith(this.gameObject));
            }
            if(!rootAnimPlayed && i >= stalkAnimators.Count - dampenAtSegment * 0.5f)
            {
                RootAppear();
            }

            // Slides the head along the segment as the animation progresses. Once growSpeed falls
            // below easeThreshold, the wait ends immediately, so the remaining segments all start
            // in the same frame.
            while (stalkAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1 && growSpeed >= easeThreshold && !dead)
            {
                float normalizedTime = stalkAnim.GetCurrentAnimatorStateInfo(0).normalizedTime;
                head.transform.position = headPos + directions[i] * normalizedTime;
                yield return Timing.WaitForOneFrame;
            }
        }
        // Clearing this also ends Dampen if it is still running.
        animating = false;
    }
    #endregion

    private void OnDrawGizmos()
    {
        if (Application.isEditor)
        {
            Gizmos.color = Color.red;
            // Uses the current transform, so the editor preview of the path follows the object as
            // it moves.
            var prev = transform.position.ToVector2();
            for (int i = 0; i < waypoints.Length; i++)
            {
                var point = transform.position.ToVector2() + waypoints[i];
                Gizmos.DrawLine(point, prev);
                prev = point;
            }
        }
    }
}
