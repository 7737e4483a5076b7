using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Base class for network packets. The static table maps each wire type id to its class.
/// CreatePacket builds a packet through Activator, so every mapped type needs a public
/// parameterless constructor.
/// </summary>
public abstract class NetPackage
{
	static NetPackage()
	{
		NetPackage.packageTypeMap = new Dictionary<NetPacketType, Type>();
		NetPackage.packageTypeMap.Add(NetPacketType.WorldInfo, typeof(NetPackageWorldInfo));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityRelPosAndRotation, typeof(EntityRelPosAndRotationPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityPosAndRotation, typeof(EntityPosAndRotationPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityRotation, typeof(EntityRotationPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityTeleport, typeof(EntityTeleportPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.Chunk, typeof(NetPackageChunk));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityState, typeof(EntityStatePackage));
		NetPackage.packageTypeMap.Add(NetPacketType.PlayerData, typeof(NetPackagePlayerData));
		NetPackage.packageTypeMap.Add(NetPacketType.PlayerLogin, typeof(NetPackagePlayerLogin));
		NetPackage.packageTypeMap.Add(NetPacketType.BlockChange, typeof(NetPackageBlockChange));
		NetPackage.packageTypeMap.Add(NetPacketType.Time, typeof(NetPackageTime));
		NetPackage.packageTypeMap.Add(NetPacketType.RemoveChunk, typeof(NetPackageRemoveChunk));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityRemove, typeof(EntityRemovePackage));
		NetPackage.packageTypeMap.Add(NetPacketType.EntitySpawn, typeof(EntitySpawnPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.Chat, typeof(NetPackageChat));
		NetPackage.packageTypeMap.Add(NetPacketType.GameInfo, typeof(NetPackageGameInfo));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityDamage, typeof(EntityDamagePacket));
		NetPackage.packageTypeMap.Add(NetPacketType.PlayerStats, typeof(NetPackagePlayerStats));
		NetPackage.packageTypeMap.Add(NetPacketType.ItemDrop, typeof(NetPackageItemDrop));
		NetPackage.packageTypeMap.Add(NetPacketType.Inventory, typeof(NetPackageInventory));
		NetPackage.packageTypeMap.Add(NetPacketType.Container, typeof(NetPackageContainer));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityHealth, typeof(NetPackageEntityHealth));
		NetPackage.packageTypeMap.Add(NetPacketType.PlayerAction, typeof(NetPackagePlayerAction));
		NetPackage.packageTypeMap.Add(NetPacketType.BlockInteract, typeof(NetPackageBlockInteract));
		NetPackage.packageTypeMap.Add(NetPacketType.BlockUpdate, typeof(NetPackageBlockUpdate));
		NetPackage.packageTypeMap.Add(NetPacketType.Sound, typeof(NetPackageSound));
		NetPackage.packageTypeMap.Add(NetPacketType.Particle, typeof(NetPackageParticle));
		NetPackage.packageTypeMap.Add(NetPacketType.ConsoleCommand, typeof(NetPackageConsoleCommand));
		NetPackage.packageTypeMap.Add(NetPacketType.Custom, typeof(NetPackageCustom));
	}

	public static NetPackage CreatePacket(NetPacketType _type)
	{
		// A type with no entry throws KeyNotFoundException.
		return (NetPackage)Activator.CreateInstance(NetPackage.packageTypeMap[_type]);
	}

	public abstract void Read(BinaryReader _reader);

	/// <summary>
	/// Subclasses that override this must call the base first, so the type id comes before their
	/// own fields on the wire.
	/// </summary>
	public virtual void Write(BinaryWriter _writer)
	{
		NetworkUtils.writeInt(_writer, (int)this.GetPacketId());
	}

	public static NetPacketType ReadPacketId(BinaryReader _reader)
	{
		// The id is written as an int but cast through byte here. Ids must stay below 256, or they
		// wrap around on read.
		return (NetPacketType)(byte)NetworkUtils.readInt(_reader);
	}

	public virtual void SetChannel(int _channel)
	{
		this.channel = _channel;
	}

	public abstract NetPacketType GetPacketId();

	public abstract void Process(World _world, INetConnectionCallbacks _netConnectionCallback);

	public abstract int GetSizeInBytes();

	public virtual string GetDisplayName()
	{
		return "NetPackage_" + this.GetPacketId();
	}

	private static Dictionary<NetPacketType, Type> packageTypeMap;

	protected int channel;
}
