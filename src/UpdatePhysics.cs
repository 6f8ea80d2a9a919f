/*
 * Steps 2D physics once per frame by that frame's delta time from LateUpdate, and keeps the most
 * recently awakened instance in a static field.
 */
using UnityEngine;

public class UpdatePhysics : MonoBehaviour {
    public static UpdatePhysics instance;

    void Awake() {
        instance = this;
    }

    void LateUpdate() {
        Physics2D.Simulate(Time.deltaTime);
    }
}
