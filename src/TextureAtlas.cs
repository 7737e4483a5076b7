using UnityEngine;

/// <summary>
/// The textures of one atlas layer and the rectangles of the textures packed into it, indexed by
/// texture id.
/// </summary>
public class TextureAtlas
{
	public Texture2D diffuseTexture;

	public Texture2D normalTexture;

	public Texture2D maskTexture;

	public UVRectWidthHeight[] uvMapping = new UVRectWidthHeight[0];

	public virtual void Cleanup()
	{
		diffuseTexture = null;
		normalTexture = null;
		maskTexture = null;
	}
}
