/*
 * Holds an inspector-assigned array of textures and contains no logic.
 */
using UnityEngine;

// TextureContainer
public class TextureContainer : MonoBehaviour
{
    public Texture2D[] textures;
}
