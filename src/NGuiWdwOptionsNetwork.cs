/*
 * Empty Unity component that adds nothing to MonoBehaviour.
 */
using UnityEngine;

public class NGuiWdwOptionsNetwork : MonoBehaviour
{
    public NGuiWdwOptionsNetwork()
    {
    }
}
