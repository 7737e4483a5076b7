/// <summary>
/// The running game's state on this machine: the local player (whose entity also keeps the
/// player's spawn state), why it last respawned and this client's id.
/// </summary>
public class GameSessionState
{
	public EntityPlayerLocal iz;

	public RespawnType respawnType;

	public int localClientId;

	public EntityPlayerLocal playerState => iz;

	public EntityPlayerLocal ControlledPlayer => iz;

	public EntityPlayerLocal ControlledEntity => iz;

	public EntityPlayerLocal viewEntity => iz;

	public EntityPlayerLocal entityPlayer => iz;
}
