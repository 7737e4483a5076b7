// Stand-in for NGUI's UIPanel: groups widgets; alpha fades them together; clipRange is the visible area (centre x,y, size z,w).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;
	float mAlpha = 1f;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}
