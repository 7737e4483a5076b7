/*
 * Server-side, gathers the averaged network ping of every client that has a player entity and
 * serializes it as entity-id/ping pairs. The receiver writes each ping onto the matching entity.
 * entityIds and pings are parallel lists, so index i of one belongs with index i of the other.
 */
using System.Collections.Generic;
using System;
using System.IO;

public class ClientPingMessage : NetPackage {
  private List<int> entityIds = new List<int>();
  private List<int> pings = new List<int>();


  public ClientPingMessage()
  {
  }


  public ClientPingMessage(WorldAccess _world, ICollection<ClientInfo> _clients, ConnectionManager _cm)
  {
    this.entityIds.Clear();
    this.pings.Clear();

    // Clients with no entity id or no entity in the world are skipped, so the lists can be shorter
    // than _clients.
    foreach (ClientInfo client in _clients)
    {
      // Ignore players without an entity
      int entityId = _cm.GetEntityIdOfClient(client.clientId);
      if (entityId == Entity.InvalidEntityId)
        continue;

      Entity2 entityPlayer = (Entity2)_world.GetEntity(entityId);
      if (entityPlayer == null)
        continue;

      entityPlayer.pingToServer = UnityEngine.Network.GetAveragePing(client.networkPlayer);

      this.entityIds.Add(entityId);
      this.pings.Add(entityPlayer.pingToServer);
    }
  }

  public override NetPacketType GetPacketId()
  {
    return NetPacketType.ClientInfo;
  }

  public override void Read(BinaryReader _reader)
  {
    this.entityIds.Clear();
    this.pings.Clear();

    ushort clientNum = _reader.ReadUInt16();
    for (ushort i = 0; i < clientNum; i++)
    {
      this.entityIds.Add(_reader.ReadInt32());
      // Read as Int16 to match the short cast in Write; the layout is a UInt16 count, then an
      // Int32 id and an Int16 ping per entry.
      this.pings.Add(_reader.ReadInt16());
    }
  }

  public override void Write(BinaryWriter _writer)
  {
    base.Write(_writer);

    _writer.Write((ushort)this.entityIds.Count);
    for (int i = 0; i < this.entityIds.Count; i++)
    {
      _writer.Write(this.entityIds[i]);
      _writer.Write((short)this.pings[i]);
    }
  }

  public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
  {
    if (_world == null)
      return;

    for (int i = 0; i < this.entityIds.Count; i++)
    {
      Entity2 entityPlayer = (Entity2)_world.GetEntity(this.entityIds[i]);
      // Ids whose entity is no longer in this world are ignored.
      if (entityPlayer != null)
      {
        entityPlayer.pingToServer = this.pings[i];
      }
    }
  }

  public override int GetSizeInBytes()
  {
    return 40;
  }
}
