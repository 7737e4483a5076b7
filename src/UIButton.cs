using UnityEngine;

/// <summary>
/// This script, when attached to a collider, will allows themed button colors to be applied.
/// It should be grouped with other buttons under one object that has the UIButtonGroup script attached to it.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button")]
public class UIButton : UIButtonColor
{
	/// <summary>
	/// Color that will be applied to the button when it's disabled.
	/// </summary>

	public Color disabledColor = Color.grey;

	/// <summary>
	/// Is the button actually usable?
	/// </summary>

	public bool isEnabled
	{
		get
		{
			// A button without a collider always reports itself as disabled.
			Collider col = collider;
			return col && col.enabled;
		}
		set
		{
			Collider col = collider;
			// The setter does nothing without a collider. The color is retinted only when the
			// state actually changes.
			if (!col) return;

			if (col.enabled != value)
			{
				col.enabled = value;
				UpdateColor(value, false);
			}
		}
	}

	/// <summary>
	/// Update the button's color based on whether it shouldBeEnabled or not.
	/// </summary>

	public void UpdateColor (bool shouldBeEnabled, bool immediate)
	{
		if (tweenTarget)
		{
			// Init runs once, guarded by mStarted, before the colors are read.
			if (!mStarted)
			{
				mStarted = true;
				Init();
			}

			Color c = shouldBeEnabled ? defaultColor : disabledColor;
			TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
			// For an immediate change, the final color is applied and the tween is stopped so it
			// does not animate.
			if (immediate) { tc.color = c; tc.enabled = false; }
		}
	}

	protected override void OnEnable()
	{
		if (isEnabled)
		{
            base.OnEnable();
        }
		else UpdateColor(false, true);
	}

	public override void OnHover(bool isOver)
	{
		// Hover and press effects are suppressed while the button is disabled.
		if (isEnabled) base.OnHover(isOver);
	}

	public override void OnPress(bool isPressed)
	{
		if (isEnabled) base.OnPress(isPressed);
	}
}
