using UnityEngine;

/* This is becuase these parameters Is based on the position of the camera - so when I respawn, I want to do it correctly */
public class ParallaxOption : MonoBehaviour
{
    public static ParallaxOption instance;

    [HideInInspector]
    public Vector3 storedPosition;


    void Awake()
    {
        instance = this;
    }

    public void SavePosition()
    {
        storedPosition = FindObjectOfType<CameraController>().transform.position;
    }

    public void RestorePosition()
    {
        transform.position = storedPosition;
    }
}
