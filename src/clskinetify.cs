/*
 * Unity component whose metgodriven hands this object's rigidbodies and all of its children's over
 * to physics, then nudges varsource upward.
 */
using UnityEngine;

public class clskinetify : MonoBehaviour {
    public Transform varsource;
    public void metgodriven() {
    Rigidbody[] rigidbodies = GetComponentsInChildren<Rigidbody>();
    foreach (Rigidbody body in rigidbodies) {
    body.isKinematic = false;
    }
    if (varsource != null && varsource.GetComponent<Rigidbody>() != null) {
    // VelocityChange ignores mass, so the body gains exactly one unit per second upward.
    varsource.GetComponent<Rigidbody>().AddForce(Vector3.up, ForceMode.VelocityChange);
    }
}
}
