/*
 * A post-processing pass that gives the material a _Position of sin(x / orthographic size) / 2,
 * always between -0.5 and 0.5, and blits through it.
 */
using UnityEngine;

public class DistortionShader : MonoBehaviour {
    public Material distortionMaterial;

    void OnRenderImage(RenderTexture src, RenderTexture dst) {
        float pos = Mathf.Sin(transform.position.x / Camera.main.orthographicSize) / 2f;
        if (distortionMaterial != null) {
            distortionMaterial.SetFloat("_Position", pos);
            Graphics.Blit(src, dst, distortionMaterial);
        }
    }
}
