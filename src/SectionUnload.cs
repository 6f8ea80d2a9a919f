/*
 * Keeps only one of the first three enemy child groups active on load, chosen by the static
 * section value; for example, section 2 keeps child index 1 and a value of 0 is treated as 1.
 */
using UnityEngine;

public class SectionUnload : MonoBehaviour
{
    [SerializeField] private GameObject level;
    [SerializeField] private GameObject enemies;

    private void Awake()
    {
        if (section == 0) section = 1;

        // Deactivate non-relevant sections.
        for (int s = 1; s < 4; s++)
        {
            if (s != section)
            {
                enemies.transform.GetChild(s - 1).gameObject.SetActive(false);
            }
        }
    }

    public static int section = 1;
}
