/*
 * Lays a row of water tiles across the screen width, one unit apart, and rebuilds the row whenever
 * the screen width changes.
 */
using UnityEngine;

public class TitleBGWater : MonoBehaviour
{
    [SerializeField]
    private Transform waterContainer;

    [SerializeField]
    private GameObject BGWater;

    private float increment = 1f;

    private float xCurrent;

    private int xStart = -35;

    private int screenWidth;

    private void Start()
    {
        GenerateWater();
    }

    public void OnResolutionChanged()
    {
        foreach (Transform tile in waterContainer)
            Destroy(tile.gameObject);
        GenerateWater();
    }

    public void GenerateWater()
    {
	    screenWidth = Screen.width;
	    // The half-width scales with the aspect ratio. For example, 1024x768 gives 16.5, truncated
	    // to 16, so tiles run from -15 to 16, 32 in all.
	    xStart = -(int)((float)screenWidth / Screen.height * 12.375f);
	    xCurrent = xStart;
	    while (xCurrent < -xStart)
	    {
		    xCurrent += increment;
		    GameObject tile = Instantiate(BGWater, waterContainer);
		    tile.transform.localPosition = new Vector3(xCurrent, BGWater.transform.localPosition.y, BGWater.transform.localPosition.z);
		    tile.SetActive(true);
	    }
    }

    private void Update()
    {
        if (Screen.width != screenWidth)
        {
            OnResolutionChanged();
        }
    }
}
