/*
 * Bobs its object up and down around its start position, and parents gems passed to AddFairyGem
 * under itself. It also registers those gems as temporary, so a collectible reset destroys them.
 */
using UnityEngine;

public class GemMover : MonoBehaviour
{
    public static GemMover instance;

    private Vector2 pos;

    void Start()
    {
        pos = transform.position;
        instance = this;
    }

    public void AddFairyGem(Transform gem)
    {
        gem.SetParent(transform);
        if (CollectibleManager.instance)
        {
            CollectibleManager.instance.tempGems.Add(gem.gameObject);
        }
    }

    void Update()
    {
        // The bob is a sine wave with amplitude 0.075 at 6 rad/s, a period of about 1.05 s.
        transform.position = pos + Vector2.up * Mathf.Sin(Time.time * 6f) * 0.075f;
    }
}
