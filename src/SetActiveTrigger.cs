/*
 * When the Player-tagged object enters, sets gameObj to the setActive state, skipping the call if
 * no object is assigned or its active-in-hierarchy state already matches.
 */
using UnityEngine;
using UnityEngine.Events;

public class SetActiveTrigger : MonoBehaviour
{
    [SerializeField] private GameObject gameObj;
    [SerializeField] private bool setActive;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (gameObj && gameObj.activeInHierarchy != setActive)
            {
                gameObj.SetActive(setActive);
            }
        }
    }
}
