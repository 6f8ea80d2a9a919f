/*
 * Keeps one persistent instance, destroying later duplicates, and records the build index of the
 * scene it started in. It loads scene 0 if no AudioManager exists yet, and in debug builds it
 * loads save file 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadPreloadScene : MonoBehaviour
{
    public static LoadPreloadScene instance;

    public static bool debugMode { get { return Debug.isDebugBuild; } }

    public int sceneToLoad;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);

        sceneToLoad = SceneManager.GetActiveScene().buildIndex;

        if (AudioManager.instance == null)
        {
            SceneManager.LoadScene(0);
        }

        if (debugMode) PlayerData.LoadSaveFile(1);
    }
}
