/*
 * Sends a named sound to the shared AudioManager under the player or enemy category. The two
 * positional methods play it at this object's position, and the last one also passes this object.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{

    public void PlayPlayerSFX(string soundName)
    {
        AudioManager.instance.PlaySound(SoundEffects.Player, soundName, false);
    }
    public void PlayEnemySFX(string soundName)
    {
        AudioManager.instance.PlaySound(SoundEffects.Enemies, soundName, false);
    }

    public void PlayEnemySFXAtPosition(string soundName)
    {
        AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, soundName, transform.position);
    }
    
    public void PlayEnemySFXFromEnemy(string soundName)
    {
        AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, soundName, transform.position, gameObject);
    }
}
