/*
 * Makes a campfire checkpoint. On start it snaps to the ground and works out a respawn height. The
 * first time the player enters, it lights the fire and writes the respawn position, facing,
 * character, music, camera bounds and barrier states into the shared managers. When the player
 * leaves and comes back, it only refreshes collectibles and fairy bottles. CheckpointManager calls
 * DeactivateFire on the previous checkpoint when a new one takes over, which lets that one
 * activate again.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour
{
    private bool checkpointUsed;
    private bool playerInTrigger;
    private float height;
    private LayerMask groundLayer;

    [SerializeField] private LightingSpriteRenderer2D spriteLight;

    [SerializeField] private int dir;

    [SerializeField] private Sprite litSprite;
    [SerializeField] private Animator campfire;
    [SerializeField] private GameObject light2D;
    [SerializeField] private ParticleSystem smoke;
    [SerializeField] private SpriteRenderer savedText;
    [SerializeField] private string musicToSet;

    [SerializeField] private bool canSwapCharacterOnRespawn = true;


    [SerializeField] private Material defaultMaterial;

    [SerializeField] private BoxCollider2D raycastCollider;

    [SerializeField] private BoxCollider2D trigger;

    private void Start()
    {
        groundLayer = LayerMask.GetMask("Ground");

        // Overwrites any serialized value with the campfire's own light component.
        spriteLight = campfire.GetComponent<LightingSpriteRenderer2D>();

        Extensions.PositionOnGround(transform, raycastCollider, 1, false, false);

        RaycastHit2D ray = Physics2D.Raycast(transform.position, Vector2.down, 10, groundLayer);

        if (ray)
        {
            // Respawn height is the ground hit plus 1.075. If the 10-unit downward ray misses,
            // height stays 0 and a warning is logged.
            height = ray.point.y + 1.075f;
        }
        else
        {
            Debug.LogWarning("Warning: The checkpoint named " + gameObject.name + " at position " + gameObject.transform.position + " could not find any solid ground below it.");
        }
    }

    private void SetLights(bool active)
    {
        light2D.SetActive(active);
        spriteLight.enabled = active;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            ActivateCheckpoint();
        }
    }
    
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // The flag is cleared only if the player's position really lies outside the trigger
            // box, so a stray exit event does not re-arm the refresh.
            if (!Utility.BoxColliderContainsPoint(trigger, collision.transform.position))
            {
                playerInTrigger = false;
            }
        }
    }

    public void ActivateCheckpoint()
    {
        if (!checkpointUsed)
        {
            playerInTrigger = true;
            checkpointUsed = true;
            AudioManager.instance.PlaySound(SoundEffects.Objects, "CheckpointGet");
            CollectibleManager.instance.UpdateCollectibles();
            SetLights(true);
            campfire.Play("FireBurst");

            smoke.gameObject.SetActive(true);
            smoke.Play();

            Player.canSwapCharacter = canSwapCharacterOnRespawn;

            // The respawn point sits 1.6 units left of the checkpoint, at the ground-based height.
            CheckpointManager.instance.checkpointPosition = new Vector2(transform.position.x - 1.6f, height);
            // Called before the fields below are set. It turns off the previous checkpoint's fire
            // and records the current zoom and darkness color.
            CheckpointManager.instance.NewCheckpoint(gameObject);
            CheckpointManager.instance.canChangeCharacterAtCheckpoint = canSwapCharacterOnRespawn;
            CheckpointManager.instance.characterToRespawnAs = Player.currentCharacter;
            CheckpointManager.instance.dir = dir;
            // Music is stored only if the name is longer than one character, so an empty name
            // keeps the earlier choice.
            if (musicToSet.Length > 1)
                CheckpointManager.instance.musicToSet = musicToSet;

            if (CameraBoundsData.instance)
            {
                CameraBoundsData.instance.SaveBounds();
            }

            if (BarrierManager.instance)
            {
                BarrierManager.instance.SaveBarrierStates();
            }

            FairyBottleManager.OnCheckpointReached();
        }
        else if (!playerInTrigger)
        {
            CollectibleManager.instance.UpdateCollectibles();
            FairyBottleManager.OnCheckpointReached();
            playerInTrigger = true;
        }
    }

    public void DeactivateFire()
    {
        checkpointUsed = false;
        campfire.Play("Idle");
        smoke.Stop();
        smoke.gameObject.SetActive(false);
        SetLights(false);
    }

}
