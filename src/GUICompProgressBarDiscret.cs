/*
 * Draws a row of numItems icons inside an optional box. The first ones use the full texture and
 * the rest use the optional empty texture. The full count comes from SetPercent or SetItemsFull;
 * until one of them is called it is zero, so every slot is drawn empty.
 */
using UnityEngine;

public class GUICompProgressBarDiscret : GUIComp
{
	public const int WidthXAdd = 30;

	public const int WidthEntry = 38;

	public const int HeightToolbar = 60;

	private const int itemSpace = 1;

	private const int x_offset = 4;

	private const int y_offset = 4;

	private Texture2D textureFullItem;

	private Texture2D textureEmptyItem;

	private int numItems;

	private int percent;

	private int addOrRemove;

	private bool fillBack;

	public GUICompProgressBarDiscret(int _numItems, int _x, int _y, bool _bFillBack, Texture2D _textureFullItem, Texture2D _textureEmptyItem)
	{
		numItems = _numItems;
		percent = 100;
		fillBack = _bFillBack;
		textureFullItem = _textureFullItem;
		textureEmptyItem = _textureEmptyItem;
		// Adds four pixels of padding on every side plus a one-pixel gap per item, so 10 items of
		// 16 by 16 give a 178 by 24 rectangle.
		rect = new Rect(_x, _y, 8 + _numItems * (_textureFullItem.width + 1), 8 + _textureFullItem.height);
	}

	public void SetPercent(int _percent)
	{
		percent = _percent;
		// Truncates: 10 items at 55 percent gives 5 full items.
		addOrRemove = (int)(numItems * percent / 100f);
	}

	public void SetItemsFull(int _itemsFull)
	{
		addOrRemove = _itemsFull;
	}

	public override void OnGUI()
	{
		if (fillBack)
		{
			GUI.Box(rect, string.Empty);
		}
		int num = (int)rect.x + 4;
		int num2 = (int)rect.y + 4;
		for (int i = 0; i < numItems; i++)
		{
			// Textures are drawn only on Repaint events, but the x position still advances for
			// every event type.
			if (Event.current.type.Equals(EventType.Repaint))
			{
				if (i < addOrRemove)
				{
					GUI.DrawTexture(new Rect(num, num2, textureFullItem.width, textureFullItem.height), textureFullItem);
				}
				else if (textureEmptyItem != null)
				{
					GUI.DrawTexture(new Rect(num, num2, textureEmptyItem.width, textureEmptyItem.height), textureEmptyItem);
				}
			}
			// Spacing uses the full texture's width even for empty slots.
			num += textureFullItem.width + 1;
		}
	}
}
