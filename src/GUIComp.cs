/*
 * Base for GUI widgets that draw themselves inside one rectangle.
 */
using UnityEngine;

public abstract class GUIComp
{
	public Rect rect;

	public abstract void OnGUI();

	public virtual void OnGUILayout()
	{
	}

	public void SetPosition(int _x, int _y)
	{
		// Moves the widget but keeps its width and height.
		rect.x = (float)_x;
		rect.y = (float)_y;
	}
}
