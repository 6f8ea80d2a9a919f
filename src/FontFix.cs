/*
 * Switches each listed font's texture to point filtering at start, keeping text pixel-sharp.
 */
using UnityEngine;

public class FontFix : MonoBehaviour
{
    [SerializeField] Font[] fonts;
    void Start ()
    {
		for (int i = 0; i < fonts.Length; i++)
        {
            fonts[i].material.mainTexture.filterMode = FilterMode.Point;
        }
	}
}
