/*
 * Sets a software cursor with its hotspot at (0,0) and zeroes the transition material's cutoff and
 * fade. It keeps this object across scene loads, then loads the scene recorded by LoadPreloadScene
 * if one exists, or build index 1 otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    #region Inspector
    [SerializeField] private Texture2D cursor;
    [SerializeField] private Material transitionMaterial;
    #endregion

    public void Awake()
    {
        Cursor.SetCursor(cursor, new Vector2(0, 0), CursorMode.ForceSoftware);
        transitionMaterial.SetFloat("_Cutoff", 0);
        transitionMaterial.SetFloat("_Fade", 0);

        DontDestroyOnLoad(gameObject);

        if (LoadPreloadScene.instance != null)
        {
            SceneManager.LoadScene(LoadPreloadScene.instance.sceneToLoad);
        }

        else
        {
            SceneManager.LoadScene(1);
        }
    }
}
