/*
 * Writes the app version between two configured strings into a label. Debug builds force the label
 * on and add a marker line. For player HUD labels the level check runs last, so outside levels the
 * label is hidden even in debug builds.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetVersionNumber : MonoBehaviour
{
    [SerializeField] Text textLabel;
    [SerializeField] bool isPlayerGUI;
    [TextArea] [SerializeField] string writeBeforeVersionNumber;
    [TextArea] [SerializeField] string writeAfterVersionNumber;

    void Start()
    {
        string latestUpdate = Application.version;
        textLabel.text = writeBeforeVersionNumber + latestUpdate + writeAfterVersionNumber;

        if (LoadPreloadScene.debugMode)
        {
            textLabel.gameObject.SetActive(true);
            textLabel.text = textLabel.text + "\n[DEBUG BUILD]";
        }

        if (isPlayerGUI)
        {
            textLabel.gameObject.SetActive(LevelUIMain.instance.isLevel);
        }
    }
}
