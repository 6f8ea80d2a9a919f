/*
 * Publishes the assigned highlight transform as the shared static square and hides it at start.
 */
using UnityEngine;

public class OptionsSelectionSquare : MonoBehaviour
{
    [SerializeField] private Transform selectionObj;

    public static Transform selectionSquare;

    private void Start()
    {
        selectionSquare = selectionObj;

        selectionSquare.gameObject.SetActive(false);
    }
}
