// Stand-in for NGUI's UIWidget: base of labels, sprites and textures; holds colour (alpha) and depth.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
}
