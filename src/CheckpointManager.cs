/*
 * Keeps respawn data across scene loads. Start keeps the first manager and destroys any later
 * duplicates. Unity treats a destroyed object as equal to null, so once CleanUp destroys the
 * manager, the next one can become the instance. NewCheckpoint stores the zoom and darkness color
 * in place when a checkpoint is reached, and OnRespawn applies the stored settings again.
 */
using UnityEngine;

public class CheckpointManager : MonoBehaviour
{
    public static CheckpointManager instance;
    public Vector2 checkpointPosition;
    public GameObject currentCheckpoint;
    public int characterToRespawnAs;
    public int dir;
    public bool canChangeCharacterAtCheckpoint = true;
    public float camZoom = 1.25f;
    public Color worldLightColor;
    public string musicToSet;

    void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        worldLightColor = Color.white;
        CleanUpLevel.AppendAction(CleanUp);
    }

    public void OnRespawn()
    {
        Lighting2D.commonSettings.darknessColor = worldLightColor;

        Player.canSwapCharacter = canChangeCharacterAtCheckpoint;

        // When swapping is not allowed, the player is forced back to the character they had at the
        // checkpoint.
        if(!canChangeCharacterAtCheckpoint)
        {
            Player.currentCharacter = characterToRespawnAs;
        }

        if(BarrierManager.instance)
        {
            BarrierManager.instance.OnPlayerRespawned();
        }
    }

    public void ResetCheckpoints()
    {
        currentCheckpoint = null;
        checkpointPosition = Vector2.zero;
    }

    public void NewCheckpoint(GameObject checkpoint = null)
    {
        if (currentCheckpoint != null)
        {
            Checkpoint script = currentCheckpoint.GetComponent<Checkpoint>();
            if (script != null)
            {
                // Turns off the previous checkpoint's fire so it can be activated again later.
                script.DeactivateFire();
            }
        }
        currentCheckpoint = checkpoint;
        camZoom = CameraController.instance.realZoom;
        worldLightColor = Lighting2D.commonSettings.darknessColor;
    }

    void CleanUp()
    {
        Destroy(gameObject);
    }
}
