// Stand-in for NGUI's UIDraggablePanel: scrolls the content of its clipped panel; the scroll bars and the mouse wheel ("Scroll") move it, UpdateScrollbars sizes the bars to the content.
using UnityEngine;

public class UIDraggablePanel : MonoBehaviour
{
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public float scrollWheelFactor = 0.25f;
	Vector2 mAmount;
	Vector3 mStartPos;
	Vector4 mStartClip;

	protected void Awake()
	{
		mStartPos = transform.localPosition;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) mStartClip = panel.clipRange;
	}

	protected void Start()
	{
		if (horizontalScrollBar != null) horizontalScrollBar.onChange += OnScrollBar;
		if (verticalScrollBar != null) verticalScrollBar.onChange += OnScrollBar;
		UpdateScrollbars(true);
	}

	void OnScrollBar(UIScrollBar sb)
	{
		SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.scrollValue : mAmount.x, verticalScrollBar != null ? verticalScrollBar.scrollValue : mAmount.y);
	}

	// Content size (x, y) in panel units: the extent of the widgets under the panel, each its scale in size.
	Vector2 ContentSize()
	{
		bool any = false;
		Vector2 min = Vector2.zero, max = Vector2.zero;
		foreach (UIWidget w in GetComponentsInChildren<UIWidget>())
		{
			Vector3 c = w.transform.localPosition, s = w.transform.localScale * 0.5f;
			for (Transform t = w.transform.parent; t != null && t != transform; t = t.parent) c = t.localPosition + Vector3.Scale(t.localScale, c);
			Vector2 lo = new Vector2(c.x - s.x, c.y - s.y), hi = new Vector2(c.x + s.x, c.y + s.y);
			min = any ? Vector2.Min(min, lo) : lo;
			max = any ? Vector2.Max(max, hi) : hi;
			any = true;
		}
		return max - min;
	}

	Vector2 ViewSize() { UIPanel p = GetComponent<UIPanel>(); return p != null ? new Vector2(p.clipRange.z, p.clipRange.w) : Vector2.zero; }

	public void UpdateScrollbars(bool recalculateBounds)
	{
		Vector2 content = ContentSize(), view = ViewSize();
		if (horizontalScrollBar != null) horizontalScrollBar.barSize = content.x > view.x ? view.x / content.x : 1f;
		if (verticalScrollBar != null) verticalScrollBar.barSize = content.y > view.y ? view.y / content.y : 1f;
		SetDragAmount(mAmount.x, mAmount.y);
	}

	// Moves the content: 0 shows its start (left/top), 1 its end; the clip area moves the other way so the view stays put.
	void SetDragAmount(float x, float y)
	{
		mAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
		Vector2 overflow = Vector2.Max(Vector2.zero, ContentSize() - ViewSize());
		Vector3 offset = new Vector3(-mAmount.x * overflow.x, mAmount.y * overflow.y, 0f);
		transform.localPosition = mStartPos + offset;
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null) panel.clipRange = new Vector4(mStartClip.x - offset.x, mStartClip.y - offset.y, mStartClip.z, mStartClip.w);
	}

	// The mouse wheel (sent as "Scroll" by UIDraggablePanelMouseScroll): a positive delta scrolls back towards the start.
	public void Scroll(float delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || scrollWheelFactor == 0f) return;
		if (verticalScrollBar != null) verticalScrollBar.scrollValue -= delta * scrollWheelFactor;
		else SetDragAmount(mAmount.x, mAmount.y - delta * scrollWheelFactor);
	}
}
