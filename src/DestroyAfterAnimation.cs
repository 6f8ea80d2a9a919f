/*
 * Two public calls: destroy this GameObject, or only deactivate it.
 */
using UnityEngine;

public class DestroyAfterAnimation : MonoBehaviour
{
    public void DestroyObject()
    {
        Destroy(gameObject);
    }

    public void DeactiveObject()
    {
        gameObject.SetActive(false);
    }
}
