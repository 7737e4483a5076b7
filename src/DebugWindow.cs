using UnityEngine;

/// <summary>
/// Shows where the local player stands, the world's time and how many entities live.
/// </summary>
public class DebugWindow : GUIWindow
{
	public static string ID = typeof(DebugWindow).Name;

	private GameManager gameManager;

	public DebugWindow(GameManager _gameManager) : base(ID, 300, 90, true)
	{
		gameManager = _gameManager;
	}

	public override void DrawContent(bool _inputActive)
	{
		EntityPlayerLocal player = gameManager.myPlayer;
		GUILayout.Label("Pos: " + (player != null ? player.GetPosition().ToString() : "-"));
		GUILayout.Label("Time: " + gameManager.World.worldTime);
		GUILayout.Label("Entities: " + gameManager.World.Entities.Count);
	}
}
