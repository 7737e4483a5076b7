/// <summary>
/// The running game's state on this machine: the local player (whose entity also keeps the
/// player's spawn state), why it last respawned and this client's id.
/// </summary>
public class GameSessionState
{
	public EntityPlayerLocal iz;

	public RespawnType respawnType;

	public int localClientId;

	public EntityPlayerLocal playerState
	{
		get
		{
			return iz;
		}
	}

	public EntityPlayerLocal ControlledPlayer
	{
		get
		{
			return iz;
		}
	}

	public EntityPlayerLocal ControlledEntity
	{
		get
		{
			return iz;
		}
	}

	public EntityPlayerLocal viewEntity
	{
		get
		{
			return iz;
		}
	}

	public EntityPlayerLocal entityPlayer
	{
		get
		{
			return iz;
		}
	}
}
