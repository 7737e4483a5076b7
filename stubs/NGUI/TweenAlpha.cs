// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget (or panel) on its object, e.g. a blinking map icon in ping-pong style.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f, to = 1f;

	public float alpha
	{
		get { UIWidget w = GetComponent<UIWidget>(); if (w != null) return w.alpha; UIPanel p = GetComponent<UIPanel>(); return p != null ? p.alpha : to; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; else { UIPanel p = GetComponent<UIPanel>(); if (p != null) p.alpha = value; } }
	}

	protected override void Sample(float factor) { alpha = Mathf.Lerp(from, to, factor); }
}
