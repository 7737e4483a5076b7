using UnityEngine;

/// <summary>
/// One texture of an atlas: its rectangle in the atlas, how many blocks it spans before it repeats,
/// the material it stands for and its mean colour.
/// </summary>
public class UVRectWidthHeight
{
	public static UVRectWidthHeight Empty = new UVRectWidthHeight();

	public Rect uv;

	public int blockW = 1;

	public int blockH = 1;

	public Block2 material;

	public Color color = Color.white;

	public UVRectWidthHeight()
	{
	}

	public UVRectWidthHeight(Rect _uv, int _blockW, int _blockH)
	{
		uv = _uv;
		blockW = _blockW;
		blockH = _blockH;
	}
}
