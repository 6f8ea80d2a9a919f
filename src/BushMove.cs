/*
 * Plays a shake animation on the bush when the player enters its trigger moving fast enough
 * sideways.
 */
using UnityEngine;

public class BushMove : MonoBehaviour
{
    private Vector3 localPos;
    private bool wasPlaying;
    Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // Either direction counts: a velocity of -10 or 10 passes. The signed value goes to
            // the animator as Speed.
            if (Mathf.Abs(Player.instance.velocity.x) >= 9.5f)
            {
                anim.SetFloat("Speed", Player.instance.velocity.x);
                anim.Play("BushShake", -1);
            }
        }
    }
}
