using UnityEngine;

/// <summary>
/// The in-game chat line: what is typed goes out as the local player's chat message.
/// </summary>
public class ConsoleWindow : GUIWindow
{
	public static string ID = typeof(ConsoleWindow).Name;

	private GameManager gameManager;

	private string line = string.Empty;

	public ConsoleWindow(GameManager _gameManager) : base(ID, 400, 60, true)
	{
		gameManager = _gameManager;
	}

	public override void DrawContent(bool _inputActive)
	{
		line = GUILayout.TextField(line);
		if (GUILayoutButton("Send") && line.Length > 0)
		{
			EntityPlayerLocal player = gameManager.myPlayer;
			gameManager.SendChatMessage(line, player != null ? player.entityId : Entity.InvalidEntityId, player != null ? player.EntityName : string.Empty);
			line = string.Empty;
		}
	}
}
