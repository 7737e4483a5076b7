using UnityEngine;

/// <summary>
/// Shown before the player appears in the world; the Spawn button (or the activate key) closes it
/// and the respawn goes on.
/// </summary>
public class SpawnWindow : GUIWindow
{
	public static string ID = typeof(SpawnWindow).Name;

	public SpawnWindow() : base(ID, 200, 80, false)
	{
		isModal = true;
	}

	public override void DrawContent(bool _inputActive)
	{
		base.DrawContent(_inputActive);
		if (DrawButton("Spawn"))
		{
			WindowManager.Close(this);
		}
	}

	public override void HandleInput()
	{
		if (CustomInputs.Instance != null && CustomInputs.Instance.isInputDown[8])
		{
			WindowManager.Close(this);
		}
	}
}
