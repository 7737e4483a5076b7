/*
 * Shakes the GameObject's local transform for a short burst. A Shake method records the current
 * local pose and sets a starting magnitude and a per-frame decay. Update then jitters position and
 * rotation around that pose each frame until the magnitude reaches zero, and then restores the
 * pose. A new shake is ignored while one is running.
 */
using System.Timers;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    bool inShaking;
    float shakeLife;
    float shakeMagnitude;
    Vector3 orgPos = Vector3.zero;
    Quaternion orgRot = Quaternion.identity;

    void Update()
    {
        if (inShaking)
        {
            Vector3 objPos = Random.insideUnitSphere * shakeMagnitude;
            transform.localPosition = orgPos + new Vector3(objPos.x, objPos.y, 0f);
            transform.localRotation = new Quaternion(orgRot.x + Random.Range(-shakeMagnitude, shakeMagnitude) * .2f,
                                        orgRot.y + Random.Range(-shakeMagnitude, shakeMagnitude) * .2f,
                                        orgRot.z + Random.Range(-shakeMagnitude, shakeMagnitude) * .2f,
                                        orgRot.w + Random.Range(-shakeMagnitude, shakeMagnitude) * .2f);

            // Decay is per frame, not per second, so the length depends on frame rate; Shake's
            // 0.012 minus 0.002 each frame ends after about six frames.
            shakeMagnitude -= shakeLife;
        }

        if (inShaking && shakeMagnitude <= 0)                      //a light check
        {
            transform.localPosition = orgPos;
            transform.localRotation = orgRot;
            inShaking = false;
            shakeMagnitude = 0;
        }
    }


    public void ShakeTiny()
    {
        if (inShaking) return;
        orgPos = transform.localPosition;
        orgRot = transform.localRotation;
        inShaking = true;
        // 0.001501 minus 0.0015 leaves 0.000001 after one frame, so the tiny shake runs for two
        // frames.
        shakeMagnitude = 0.001501f;
        shakeLife = 0.0015f;

    }

    public void Shake()
    {
        if (inShaking) return;
        orgPos = transform.localPosition;
        orgRot = transform.localRotation;
        inShaking = true;
        shakeMagnitude = 0.012f;
        shakeLife = 0.002f;
    }



    public void ShakeBig()
    {
        if (inShaking) return;
        orgPos = transform.localPosition;
        orgRot = transform.localRotation;
        inShaking = true;
        shakeMagnitude = 0.04f;
        shakeLife = 0.004f;
    }

    public void ShakeVeryBig()
    {
        if (inShaking) return;
        orgPos = transform.localPosition;
        orgRot = transform.localRotation;
        inShaking = true;
        shakeMagnitude = 0.06f;
        shakeLife = 0.005f;
    }
}
