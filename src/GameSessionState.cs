/// <summary>
/// The running game's state on this machine: the local player (whose entity also keeps the
/// player's spawn state), why it last respawned and this client's id.
/// </summary>
public class GameSessionState
{
	public EntityPlayerLocal localPlayer;

	public RespawnType respawnType;

	public int localClientId;

	public EntityPlayerLocal playerState
	{
		get
		{
			return localPlayer;
		}
	}

	public EntityPlayerLocal ControlledPlayer
	{
		get
		{
			return localPlayer;
		}
	}

	public EntityPlayerLocal ControlledEntity
	{
		get
		{
			return localPlayer;
		}
	}

	public EntityPlayerLocal viewEntity
	{
		get
		{
			return localPlayer;
		}
	}

	public EntityPlayerLocal entityPlayer
	{
		get
		{
			return localPlayer;
		}
	}
}
