// Stand-in for NGUI's UITexture: a widget that shows a texture (directly or through a material) over a UV rectangle.
using UnityEngine;

public class UITexture : UIWidget
{
	public Material material;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
	Texture mTexture;

	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (material != null ? material.mainTexture : null); }
		set { mTexture = value; }
	}
}
