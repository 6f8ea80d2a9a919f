/*
 * While the Player-tagged object stays inside this trigger, requests musicToPlay on every stay
 * callback and can also store it as the checkpoint music.
 */
using UnityEngine;

public class MusicTrigger : MonoBehaviour
{
    [SerializeField] string musicToPlay;
    [SerializeField] bool setCheckpointMusic;

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            AudioManager.instance.PlayMusic(musicToPlay);
            if (setCheckpointMusic) CheckpointManager.instance.musicToSet = musicToPlay;
        }
    }
}
