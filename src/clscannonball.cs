/*
 * On its first collision while enabled, asks the linked cannon to reset, then disables itself for
 * later collisions.
 */
using UnityEngine;

public class clscannonball : MonoBehaviour {

    public clscannon varcannon;
    public bool vargamenabled = true;


    void OnCollisionEnter()
    {
        Debug.LogError("Collided?");
        if (vargamenabled)
        {
            if (varcannon != null)
            {
                varcannon.metresetactor();
            }
        }
        vargamenabled = false;
    }
}
