/*
 * Keeps camera bounds across level reloads in a static dictionary keyed by GameObject name.
 * SaveBounds stores each listed bounds object's topLeft and bottomRight corners. Start gives any
 * saved pair back to its matching object, and it registers a cleanup that empties the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraBoundsData : MonoBehaviour
{
    public static CameraBoundsData instance;

    private static Dictionary<string, Vector2[]> savedBounds = new Dictionary<string, Vector2[]>();

    [SerializeField] private UpdateCameraBounds[] cameraBounds;

    public void SaveBounds()
    {
        foreach (UpdateCameraBounds c in cameraBounds)
        {
            // Objects that share a name share one entry, and the last one saved wins.
            savedBounds[c.gameObject.name] = new Vector2[]
            {
        c.topLeft,
        c.bottomRight
            };
        }
    }

    private void ResetBounds()
    {
        savedBounds.Clear();
    }

    private void Start()
    {
        instance = this;

        foreach (UpdateCameraBounds c in cameraBounds)
        {
            if (savedBounds.ContainsKey(c.gameObject.name))
            {
                c.SetBounds(savedBounds[c.gameObject.name]);
            }
        }

        CleanUpLevel.AppendAction(ResetBounds);
    }
}
