using UnityEngine;

/// <summary>
/// A demo cannon: a ball that hits something puts the cannon back to where it started.
/// </summary>
public class clscannon : MonoBehaviour
{
    private Vector3 startPosition;

    private Quaternion startRotation;

    void Awake()
    {
        startPosition = transform.position;
        startRotation = transform.rotation;
    }

    public void metresetactor()
    {
        transform.position = startPosition;
        transform.rotation = startRotation;
    }
}
