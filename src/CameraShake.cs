/*
 * Adds a short random jitter to the camera each frame after Enable is called, using the
 * shakeAmount and shakeDuration set just before. Both values decay in unscaled time and are put
 * back to their defaults when the shake ends.
 */
using UnityEngine;
using MEC;
using DG.Tweening;

public class CameraShake : MonoBehaviour {

    [HideInInspector]
    public float shakeDuration = 0.25f;
    [HideInInspector]
    public float shakeAmount = 0.3f;
    [HideInInspector]
    private float decreaseFactor = 1f;
    
    [HideInInspector]
    private Transform camTransform;
    
    bool shakeEnabled;

    void Start(){
        camTransform = GetComponent(typeof(Transform)) as Transform;
    }

    public void Enable() {
        shakeEnabled = true;
    }

    void Update (){
        if(shakeEnabled) {
            // Decay pauses only while a pause menu exists and is open. With no menu instance the
            // shake runs.
            if(PauseMenu.instance == null || (PauseMenu.instance && !PauseMenu.instance.isOpen)) {
                if ( shakeDuration > 0f ){
                    camTransform.localPosition = CameraController.instance.transform.position + /* Shake cam in a enclosed 3D shpere */
                                                    Random.insideUnitSphere * shakeAmount;
    
                    shakeDuration -= Time.unscaledDeltaTime * decreaseFactor;
    
                    // With the defaults, amount drops at 1.5 per second and reaches zero after 0.2
                    // s, so the last 0.05 s of the 0.25 s duration barely moves the camera.
                    if ( shakeAmount > 0 ){
                        shakeAmount -= Time.unscaledDeltaTime * decreaseFactor * 1.5f;
                    }else{
                        shakeAmount = 0f;
                    }
                } else {
                    shakeEnabled = false;
                    shakeDuration = 0.25f;
                    shakeAmount = 0.3f;
                }
    
                
            }
        }
    }
}
