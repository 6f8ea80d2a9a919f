/*
 * Holds the level UI's canvases and shared references behind a static instance; on Awake it turns
 * both canvases on and, when isLevel is false, disables every direct child except Main and
 * DeveloperUI.
 */
using UnityEngine;

public class LevelUIMain : MonoBehaviour
{
    public bool isLevel = true;

    public static LevelUIMain instance;
	public bool cinematicUI;

	public GameObject screenCanvas;
	public GameObject worldCanvas;

	public GameObject keyboardInteractButton;
    public GameObject gamepadInteractButton;
    public GameObject gamepadUpButton;

    public CharacterSwapUI characterSwapUI;

    public RectTransform charWheel;
    float charWheelY;

    void Awake()
    {
		charWheelY = charWheel.anchoredPosition.y;

		screenCanvas.SetActive(true);
		worldCanvas.SetActive(true);
        instance = this;

		if (!isLevel)
		{
			foreach (Transform child in transform)
			{
				if (child.name != "Main" && child.name != "DeveloperUI")
				{
					child.gameObject.SetActive(false);
				}
			}
		}
	}
}
