// Stand-in for NGUI's UIScrollBar: scroll position and bar size, both in 0..1; a change of position calls onChange.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	public OnScrollBarChange onChange;
	float mScroll, mSize = 1f;

	public float scrollValue
	{
		get { return mScroll; }
		set { float v = Mathf.Clamp01(value); if (mScroll == v) return; mScroll = v; if (onChange != null) onChange(this); }
	}

	public float barSize { get { return mSize; } set { mSize = Mathf.Clamp01(value); } }
}
