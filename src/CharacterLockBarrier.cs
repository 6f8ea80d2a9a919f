/*
 * Builds a gate between the ground and the ceiling that calls the player's character swap when
 * they pass through, and toggles which of its two barrier parts is visible. Start snaps the gate
 * to the ground, measures up to the ceiling, spawns a top cap, sizes the mask, trigger and fade,
 * and instantiates one part per side. The trigger callbacks track whether the player's center
 * entered the box and, on exit, pick the crossing side by comparing positions. SaveBarrierState
 * and OnPlayerRespawned let a checkpoint restore the side that is shown.
 */
using UnityEngine;
using DG.Tweening;
using MEC;

public class CharacterLockBarrier : MonoBehaviour
{
    private const int maxLength = 20;
    private const float barrierSpeed = 4f;

    [SerializeField] private Transform spriteMask;
    [SerializeField] private SpriteRenderer whiteFade;
    [SerializeField] private GameObject[] barrierParts;
    [SerializeField] private LayerMask groundLayer;
    public Character characterLeft;
    public Character characterRight;
    public bool faceRight = true;
    public bool horizontal;

    private GameObject barrierLeft;
    private GameObject barrierRight;
    private BoxCollider2D trigger;
    private Transform barrierContainer;
    private Transform bottom;
    private bool playerInside;
    private bool faceRightOnSpawn;
    private bool facingRight;
    private float barrierHeight;
    private float barrierY;

    void Start()
    {
        trigger = GetComponent<BoxCollider2D>();
        PositionOnGround();
        faceRightOnSpawn = faceRight;
        facingRight = faceRight;

        barrierContainer = transform.Find("Barriers");
        bottom = transform.Find("Bottom");
        GetBarrierHeight();
        GenerateBarrier();



        // SET BARRIER STUFF
        barrierRight.SetActive(faceRight);
        barrierLeft.SetActive(!faceRight);
    }

    private void PositionOnGround()
    {
        // The cast starts just below the pivot and moves the barrier down by the hit distance;
        // with no hit, it stays where it is.
        RaycastHit2D ray = Physics2D.Raycast(transform.position - transform.up * 0.25f, -transform.up, maxLength, groundLayer); 
        if (ray) transform.position -= transform.up * ray.distance;
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // For horizontal barriers every player exit counts. Otherwise the player must have been
        // inside and their center must now be outside the box.
        if (collision.CompareTag("Player") && ((playerInside || horizontal) && 
            !Utility.BoxColliderContainsPoint(trigger, collision.transform.position) || horizontal))
        {
            playerInside = false;
            // Vertical barriers compare x and horizontal ones compare y to decide which side the
            // player crossed to.
            if (!horizontal)
                BarrierActivated(collision.transform.position.x > transform.position.x);
            else
                BarrierActivated(collision.transform.position.y > transform.position.y);
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        // Here "inside" means the player's center point is in the box, not merely that the
        // colliders overlap.
        if (collision.CompareTag("Player") && !playerInside && 
            Utility.BoxColliderContainsPoint(trigger, collision.transform.position))
        {
            playerInside = true;
        }
    }

    void BarrierActivated(bool wentRight)
    {
        // Nothing swaps or animates while a transition covers the screen.
        if (!Transitions.ScreenCovered)
        {
            int swapToChar = (int)(wentRight ? characterRight : characterLeft);
            bool playParticle = swapToChar >= (int)Character.None;
            // The side the gate now faces is recorded so that SaveBarrierState can store it for
            // the next respawn.
            facingRight = !wentRight;

            if (swapToChar == (int)Character.None)
            {
                // Character.None reselects the player's current character rather than switching to
                // a new one.
                Player.instance.characterSwapping.SwapToCharacter(Player.currentCharacter, true, true);
            }
            else
            {
                Player.instance.characterSwapping.SwapToCharacter(swapToChar, playParticle, true);
            }

            BarrierAnimation(wentRight);
        }
    }

    void BarrierAnimation(bool wentRight)
    {
        // Passing true to DOKill completes any running fade first, so two fades never compete for
        // the color.
        whiteFade.DOKill(true);
        whiteFade.color = new Color(1f, 1f, 1f, 0f);
        whiteFade.DOColor(Color.white, 0.1f).SetEase(Ease.Linear).OnComplete(() => 
        {
            // The parts swap while the fade is fully white, which hides the change.
            barrierRight.SetActive(!wentRight);
            barrierLeft.SetActive(wentRight);
            whiteFade.DOColor(new Color(1f, 1f, 1f, 0f), 0.1f).SetEase(Ease.Linear).OnComplete(() => 
            {
                whiteFade.gameObject.SetActive(false);
            });
        });
        whiteFade.gameObject.SetActive(true);
    }

    void GetBarrierHeight()
    {
        RaycastHit2D ray = Physics2D.Raycast(transform.position, transform.up, maxLength, groundLayer);

        float topY;
        if (ray)
        {
            // For example, a ceiling 6 units up gives topY 5.75 and barrierHeight 5.5.
            topY = ray.distance - 0.25f;
            barrierHeight = ray.distance - 0.5f;
        }
        else
        {
            // Without a ceiling, a fixed 20-unit barrier is used.
            barrierHeight = 20f;
            topY = 20.5f;
            Debug.LogWarning("Warning: Barrier could not find a ceiling.");
        }

        // The top cap is a copy of Bottom rotated 180 degrees, so it faces down.
        GameObject top = Instantiate(bottom.gameObject, transform);
        top.name = "Top";
        top.transform.localPosition = bottom.transform.localPosition + Vector3.up * topY;
        top.transform.localRotation = Quaternion.Euler(0f, 0f, 180f);
    }

    void GenerateBarrier()
    {
        // The mask is centered at (barrierHeight+0.5)/2. With barrierHeight 5.5 it sits at 3 and
        // is 5.75 tall.
        spriteMask.transform.localPosition = Vector2.up * (barrierHeight + 0.5f) * 0.5f;
        spriteMask.transform.localScale = new Vector3(1f, barrierHeight + 0.25f, 1f);
        // The trigger is 1 unit wide, with 0.5 extra at each end beyond the barrier height.
        trigger.size = new Vector2(1f, barrierHeight + 1f);
        trigger.offset = new Vector2(0f, (barrierHeight + 0.5f) * 0.5f);
        whiteFade.transform.position = spriteMask.transform.position;
        whiteFade.transform.localScale = new Vector3(whiteFade.transform.localScale.x, barrierHeight, 1f);
        whiteFade.gameObject.SetActive(false);

        // GENERATE BARRIER PART
        GenerateBarrierPart(barrierParts[(int)characterRight], 0);
        GenerateBarrierPart(barrierParts[(int)characterLeft], 1);
    }

    void GenerateBarrierPart(GameObject barrierPart, int barrierNum)
    {
        GameObject newPart = Instantiate(barrierPart, barrierContainer);
        SpriteRenderer barSprite = newPart.GetComponent<SpriteRenderer>();
        // The part is 1.5 longer than the gap, which leaves room for the container's scroll of up
        // to one unit in Update.
        float newLength = barrierHeight + 1.5f;
        barSprite.size = new Vector2(barSprite.size.x, newLength);
        newPart.transform.localPosition = Vector2.zero + Vector2.up * newLength * 0.5f;

        switch (barrierNum)
        {
            case 0: barrierRight = newPart; break;
            case 1: barrierLeft = newPart; break;
        }
    }

    public void SaveBarrierState()
    {
        faceRightOnSpawn = facingRight;
    }

    public void OnPlayerRespawned()
    {
        barrierRight.SetActive(faceRightOnSpawn);
        barrierLeft.SetActive(!faceRightOnSpawn);
    }

    void Update()
    {
        // The container scrolls up at 4 units per second and wraps every 0.25 s, so its offset
        // runs from -1 toward 0.
        barrierY += Time.deltaTime * barrierSpeed;
        if (barrierY >= 1f) barrierY = 0f;
        barrierContainer.transform.localPosition = new Vector3(0f, barrierY - 1f, 0f);
    }
}
