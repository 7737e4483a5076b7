// Stand-in for NGUI's UITweener: base of the tweens; while enabled it advances its factor each frame over duration (once, looped or ping-pong) and samples.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style { Once, Loop, PingPong }

	public Style style = Style.Once;
	public float duration = 1f;
	float mFactor, mDirection = 1f;


	protected void Update()
	{
		mFactor += duration > 0f ? mDirection * Time.deltaTime / duration : 1f;
		if (style == Style.Loop && mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f)) { mFactor = mFactor > 1f ? 2f - mFactor : -mFactor; mDirection = -mDirection; }
		Sample(Mathf.Clamp01(mFactor));
		if (style == Style.Once && mFactor >= 1f) enabled = false;
	}

	protected abstract void Sample(float factor);

	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.style = Style.Once;
		comp.enabled = true;
		if (duration <= 0f) { comp.Sample(1f); comp.enabled = false; }
		return comp;
	}
}
