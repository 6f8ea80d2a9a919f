using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BrambleBopper : MonoBehaviour
{
  [Tooltip("If true, the enemy spawns instantly without requiring the player to enter the trigger.")]
  [SerializeField] private bool instantSpawn;

  [Tooltip("If true, the enemy's weak point will not appear.")]
  [SerializeField] private bool invincible;

  [Tooltip("If true, the player can jump on the root to kill the enemy. Use for sideways Boppers.")]
  public bool canJumpOn;

  [SerializeField] private GameObject stalk;
  [SerializeField] private GameObject head;
  [SerializeField] private Vector3[] points;

  [SerializeField] private Sprite stalkTurn;
  [SerializeField] private Sprite[] stalkSprites;

  [SerializeField] private GameObject dirtPile;

  [SerializeField] private GameObject root;

  [SerializeField] private GameObject spriteMask;

  [SerializeField] private Sprite firstStalkPart;
  [SerializeField] private Sprite secondStalkPart;

  List<GameObject> stalkParts = new List<GameObject>();

  Animator headAnim;

  Vector3[] globalPoints;
  Vector2 lastStalkDir;
  BrambleBopperDamage bottomDamagePart;
  ParticleSystem dirtParticle;
  ParticleSystem headPoofParticle;
  AudioSource growSound;
  AudioSource dyingSound;

  float currentAngle;
  [HideInInspector] public bool dead;
  [HideInInspector] public bool canDamage;
  bool animating;

  void Awake()
  {
    dirtParticle = dirtPile.GetComponentInChildren<ParticleSystem>();
    headPoofParticle = head.GetComponentInChildren<ParticleSystem>();

    if (instantSpawn)
    {
      StartCoroutine(GenerateStalks());
      Destroy(GetComponentInChildren<BrambleBopperSpawnTrigger>().gameObject);
      SpawnEnemy();
    }
    else
    {
      SetHead();
    }

    if (invincible)
    {
      Destroy(root);
    }
  }

  void SetHead()
  {
    // Set the head and root position
    Vector2 firstStalk = points[0].normalized;
    root.transform.localPosition = Vector3.zero - new Vector3(firstStalk.x, firstStalk.y, 0);
    head.transform.localPosition = Vector3.zero + new Vector3(firstStalk.x / 3, firstStalk.y / 3, 0);

    // Set the head and root rotation to the dirt pile
    head.transform.rotation = dirtPile.transform.rotation;
  }

  IEnumerator GenerateStalks()
  {
    // Get head and start idle animation
    headAnim = head.GetComponent<Animator>();
    StartCoroutine(IdleAnimate());

    // Set the global points of each stalk node
    globalPoints = new Vector3[points.Length];
    for (int i = 0; i < points.Length; i++)
      globalPoints[i] = points[i] + gameObject.transform.position;

    // Generate every stalk part
    for (int numPoint = 0; numPoint < points.Length; numPoint++)
    {
      Vector3 startPos = numPoint == 0 ? Vector3.zero : points[numPoint - 1];
      float dist = (startPos - points[numPoint]).magnitude;
      Vector2 dir = (points[numPoint] - startPos).normalized;

      float angle = Vector2.SignedAngle(lastStalkDir, dir);

      // Make the first stalk's angle your z rotation
      if (numPoint == 0)
        angle = Mathf.Ceil(dirtPile.transform.rotation.eulerAngles.z);

      for (int i = 0; i < dist; i++)
      {
        GameObject clone = Instantiate(stalk, gameObject.transform);
        clone.transform.localPosition = startPos + new Vector3(i * dir.x, i * dir.y, 0);

        // On the corner stalks
        if (i == 0 && numPoint != 0)
        {
          SpriteRenderer cloneSprite = clone.GetComponent<SpriteRenderer>();
          cloneSprite.sprite = stalkTurn;

          clone.transform.rotation = Quaternion.Euler(0, 0, currentAngle);

          // Corner on first stalk
          if (i == 0 && numPoint == 1)
          {
            // Down, right, upside right
            if (dir.y > 0 && lastStalkDir.x < 0)
            {
              cloneSprite.flipX = true;
              cloneSprite.flipY = true;
              currentAngle += 90;
            }
            // Down, right
            else if (dir.y < 0 && lastStalkDir.x < 0)
            {
              cloneSprite.flipX = true;
              currentAngle -= 90;
            }
            // Down, left, upside left
            else if (dir.y > 0 && lastStalkDir.x > 0)
            {
              cloneSprite.flipY = true;
              currentAngle += 90;
            }
            // Down, left
            else if (dir.y < 0 && lastStalkDir.x > 0)
            {
              cloneSprite.flipY = true;
              currentAngle += 90;
            }
            // Right, down
            else
            {
              currentAngle += 90 + angle;
              if (angle < 0)
                clone.transform.rotation = Quaternion.Euler(0, 0, 90 - currentAngle);

              // Left, up
              if (lastStalkDir.y < 0)
              {
                cloneSprite.flipX = true;
                cloneSprite.flipY = true;
                currentAngle -= 180;
              }
            }
          }
          else
            currentAngle += angle;

          // Flip Y
          if
          (
            numPoint != 1 &&
            !(lastStalkDir.y > 0 && dir.x > 0) && // Right, down
            !(lastStalkDir.x < 0 && dir.y > 0) && // Up, left
            !(lastStalkDir.y < 0 && dir.x < 0) && // Left, up
            !(lastStalkDir.x > 0 && dir.y < 0) // Down, right
          )
            cloneSprite.flipY = true;
        }
        else
        {
          // Set the tall grass sprite on the first stalks
          if (numPoint == 0 && i == 0)
            clone.GetComponent<SpriteRenderer>().sprite = firstStalkPart;
          else if (numPoint == 0 && i == 1)
            clone.GetComponent<SpriteRenderer>().sprite = secondStalkPart;
          else
            clone.GetComponent<SpriteRenderer>().sprite = stalkSprites[i % stalkSprites.Length];

          if (dir.x < 0)
            clone.transform.rotation = Quaternion.Euler(0, 0, angle);
          else if (dir.x > 0)
            clone.transform.rotation = Quaternion.Euler(0, 0, -angle);
          else
            clone.transform.rotation = Quaternion.Euler(0, 0, 0);
        }

        stalkParts.Add(clone);
      }

      lastStalkDir = dir;
      yield return null;
    }

    // First stalk is placeholder to make up for the size of the dirt pile
    stalk.SetActive(false);
  }

  public void OnKill()
  {
    if (!dead && !Player.instance.dead)
    {
      dead = true;
      StartCoroutine(AnimateRootToHeadOnDamage());
    }
  }

  public void SpawnEnemy()
  {
    // Play the dirt particle from when the player walked on it
    dirtParticle.Play();

    if (!instantSpawn)
      // Play a sound
      growSound = AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, "BrambleBopperGrow", transform.position);

    // Generate the enemy when the dirt pile is done growing
    if(!instantSpawn)
      StartCoroutine(GenerateStalks());

    // Animate each point
    for (int numPoint = 0; numPoint < points.Length; numPoint++)
    {
      Vector3 startPos = numPoint == 0 ? Vector3.zero : points[numPoint - 1];
      float dist = (startPos - points[numPoint]).magnitude;
      Vector2 dir = (points[numPoint] - startPos).normalized;

      StartCoroutine(AnimateStalksInSequence(numPoint, dist, dir, startPos, numPoint == points.Length - 1));
    }
  }

  IEnumerator DeathAnimation()
  {
    // Animate stalks flying and stop recieving hits
    foreach (GameObject stalk in stalkParts)
    {
      Rigidbody2D stalkRig = stalk.GetComponent<Rigidbody2D>();
      stalk.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.None;

      stalk.transform.GetChild(Random.Range(0, 3)).GetComponent<ParticleSystem>().Emit(2);

      stalkRig.bodyType = RigidbodyType2D.Dynamic;
      stalkRig.velocity = new Vector2(Random.Range(-200, 200) / 100f, Random.Range(0, 400) / 100f);
      stalkRig.angularVelocity = Random.Range(-150, 150);
    }

    yield return new WaitForSeconds(.8f);

    // Fade them out
    foreach (GameObject stalk in stalkParts)
    {
      stalk.GetComponent<Animator>().Play("StalkFade");
    }
  }

  float growSpeed = 15;
  float rootSpeed = 19;
  // How long the transition is across the graph. It is by 1 unit by default
  // 2 is default
  float easeAmount = 2;

  float Ease(float x)
  {
    float k = easeAmount + 1;

    return Mathf.Pow(x, k) / (Mathf.Pow(x, k) + Mathf.Pow(1 - x, k));
  }

  IEnumerator AnimateStalksInSequence(float numPoint, float dist, Vector2 dir, Vector3 start, bool isFinal)
  {
    // Wait until the last stem is finished growing
    while(animating)
      yield return null;

    if (!animating)
    {
      animating = true;

      GameObject maskObj = Instantiate(spriteMask, spriteMask.transform.parent);

      if (numPoint == 0)
        StartCoroutine(GrowStalk(start, dir, dist - .5f, maskObj, isFinal));
      else
        StartCoroutine(GrowStalk(start + new Vector3(.5f * dir.x, .5f * dir.y), dir, dist - 1, maskObj, isFinal));
    }

    if (isFinal)
    {
      // Wait until the last mask is done
      while (animating)
        yield return null;

      dirtParticle.Stop();

      if (growSound != null)
        growSound.Stop();

      if (!invincible)
      {
        root.transform.DOLocalMove(Vector3.zero, .5f);

        // Play a sound
        if(!instantSpawn)
          AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, "BrambleBopperRootPop", transform.position);

        yield return new WaitForSeconds(.25f);

        bottomDamagePart = stalkParts[0].GetComponent<BrambleBopperDamage>();
        canDamage = true;
      }
    }
  }

  IEnumerator GrowStalk(Vector2 start, Vector2 dir, float dist, GameObject maskObj, bool isFinal = false)
  {
    maskObj.transform.localPosition = start;
      if (dir.x > 0)
        maskObj.transform.rotation = Quaternion.Euler(0, 0, 90);
      else if (dir.x < 0)
        maskObj.transform.rotation = Quaternion.Euler(0, 0, -90);

      if (dir.y < 0)
        head.transform.rotation = Quaternion.Euler(0, 0, 180);
      else
        head.transform.rotation = maskObj.transform.rotation;

      Vector2 endPos = maskObj.transform.localPosition + new Vector3((dist / 2) * dir.x, (dist / 2) * dir.y);
      head.transform.localPosition = maskObj.transform.localPosition;

      // Slow down the mask as it reaches the end if it is the last segment
      float defaultGrowSpeed = growSpeed;
      float dampeningThreshold = 1;
      if (isFinal && !instantSpawn)
      {
        StartCoroutine(Dampen());
        IEnumerator Dampen()
        {
          while(true)
          {
            float distFromTarget = Vector2.Distance(maskObj.transform.localPosition, endPos) + .1f;

            print(distFromTarget);

            float result = Mathf.Clamp(distFromTarget / dampeningThreshold, 0, 1);

            growSpeed = defaultGrowSpeed * result;

            yield return null;
          }
        }
      }

      // Grow and move the mask to the end of the segment
      while (maskObj.transform.localScale.y < dist)
      {
        if (maskObj.transform.localScale.y + Time.deltaTime * growSpeed > dist)
          break;

        ScaleSpriteMask(maskObj, dir);

        yield return null;
      }

      // Make sure the last mask is positioned and scaled on the end of the segment
      maskObj.transform.localScale = new Vector3(maskObj.transform.localScale.x, dist);
      maskObj.transform.localPosition = endPos;

      // Add the prefab stalk to the transform
      GameObject stalkClone = Instantiate(maskObj, maskObj.transform.parent);
      stalkClone.transform.localPosition += new Vector3((dist / 2) * dir.x, (dist / 2) * dir.y);
      stalkClone.transform.localScale = new Vector2(1, 0);
    
    
      while (stalkClone.transform.localScale.y < .95f)
    {
      if (stalkClone.transform.localScale.y + Time.deltaTime * growSpeed > .95f)
      {
        break;
      }

      ScaleSpriteMask(stalkClone, dir);

      yield return null;
    }

    stalkClone.transform.localScale = new Vector2(1, 1);

    // Allow for new stalks to play their animation
    animating = false;
  }
  
  IEnumerator AnimateRootToHeadOnDamage()
  {
    // Play a sound
    dyingSound = AudioManager.instance.PlaySoundInGameObject(SoundEffects.Enemies, "BrambleBopperDying", root);

    for (int numPoint = 0; numPoint < points.Length; numPoint++)
    {
      // Set the start of the stalk and the new goal
      Vector3 start = numPoint == 0 ? Vector3.zero : points[numPoint - 1];
      Vector3 goal = points[numPoint];

      // Set the direction
      Vector3 dir = (goal - start).normalized;

      // If it is the last segment, set the goal to the head
      if (numPoint == points.Length - 1)
        goal = head.transform.localPosition - new Vector3(dir.x, dir.y, 0);

      // Animate the root
      while ((root.transform.localPosition - goal).magnitude > .01f)
      {
        root.transform.localPosition = Vector3.MoveTowards(root.transform.localPosition, goal, Time.deltaTime * rootSpeed);

        yield return null;
      }

      root.transform.localPosition = goal;
    }

    Destroy(root);

    // Make the head invisible, since we destroyed the root
    head.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);

    // Emit the particle
    headPoofParticle.Emit(20);

    // Play a sound
    AudioManager.instance.PlaySound(SoundEffects.Enemies, "BrambleBopperDeath");
    if (dyingSound != null)
      dyingSound.Stop();

    // Animate the stalks before removing them
    StartCoroutine(DeathAnimation());
  }

  void ScaleSpriteMask(GameObject maskObj, Vector2 dir)
  {
    float x = (Time.deltaTime / 2) * growSpeed * dir.x;
    float y = (Time.deltaTime / 2) * growSpeed * dir.y;

    maskObj.transform.localScale += new Vector3(0, Time.deltaTime * growSpeed);
    maskObj.transform.localPosition += new Vector3(x, y);

    head.transform.localPosition += new Vector3(x * 2, y * 2);
  }

  IEnumerator IdleAnimate()
  {
    while(!dead)
    {
      headAnim.Play("Blink");
      yield return new WaitForSeconds(Random.Range(2.5f, 6));
    }
  }

  private void Update()
  { 
    if(!dead && bottomDamagePart != null)
      bottomDamagePart.enabled = Player.instance.crawling;
  }

  void OnDrawGizmos()
  {
    if(!Application.isPlaying)
      if (points != null)
      {
        Gizmos.color = Color.red;
        const float size = 0.3f;

        for (int i = 0; i < points.Length; ++i)
        {
          Vector3 globalPos = Application.isPlaying ? globalPoints[i] : points[i] + transform.position;
          Gizmos.DrawLine(globalPos - Vector3.up * size, globalPos + Vector3.up * size);
          Gizmos.DrawLine(globalPos - Vector3.left * size, globalPos + Vector3.left * size);
        }
      }
  }
}
