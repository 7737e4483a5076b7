using UnityEngine;

/// <summary>
/// A client connected to this server: its id, its link, its player's entity and name.
/// </summary>
public class ClientInfo
{
    public int clientId;
    public NetworkView networkView;
    public NetworkPlayer networkPlayer;
    public NetConnection netConnection;
    public int entityId = Entity.InvalidEntityId;
    public string playerName;
    public bool bStatsSeen;
    // The chunk where the player's position was last logged.
    public bool bChunkLogged;
    public Vector3i chunkLogged;
}
