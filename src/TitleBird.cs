/*
 * Spins this object about its local Y axis at speed degrees per second.
 */
using UnityEngine;

public class TitleBird : MonoBehaviour
{
    [SerializeField]
    private float speed = 45f;

    // Update is called once per frame
    private void Update()
    {
        transform.Rotate(new Vector3(0f, speed * Time.deltaTime, 0f));
    }
}
