/*
 * Shakes the object's position around a saved origin. Shake keeps a shake running at full
 * intensity until StopShaking is called. After that the intensity drops by the decay each frame,
 * and the object returns to the origin when the intensity reaches zero.
 */
using UnityEngine;

public class UIShake : MonoBehaviour {
    Vector3 originPosition;
    float shake_decay;
    float shake_intensity;
    bool shaking;
    // Update is called once per frame
    void Update () {
        if (shaking) {
            if (shake_intensity > 0) {
                transform.position = originPosition + UnityEngine.Random.insideUnitSphere * shake_intensity;
            }
        } else if (shake_intensity > 0) {
            transform.position = originPosition + UnityEngine.Random.insideUnitSphere * shake_intensity;
            shake_intensity-=shake_decay;
            if (shake_intensity <= 0) {
                transform.position= originPosition;
            }
        }
    }

    public void Shake(float intensity=0.01f, float decay = 0.0005f) {
        if (shaking) { return; }
        // The origin is saved only when no shake is fading, so restarting mid-fade keeps the first
        // origin.
        if (shake_intensity <= 0) { originPosition = transform.position; }
        shake_intensity = intensity;
        shake_decay = decay;
        shaking = true;
    }

    public void StopShaking() {
        shaking = false;
    }
}
