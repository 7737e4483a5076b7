/*
 * Base for network packets: a static table maps each NetPacketType to its packet class, so
 * CreatePacket can build an empty packet from an id that ReadPacketId returns, which Read then
 * fills and Process applies to the world.
 */
using System;
using System.Collections.Generic;
using System.IO;

public abstract class NetPackage
{
	static NetPackage()
	{
		// A packet type must be registered here before CreatePacket can build it; an unmapped type
		// makes the dictionary lookup throw KeyNotFoundException.
		NetPackage.packageTypeMap = new Dictionary<NetPacketType, Type>();
		NetPackage.packageTypeMap.Add(NetPacketType.Chunk, typeof(ChunkPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityPosAndRotation, typeof(EntityPositionPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.PlayerStats, typeof(PlayerStatsPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.SimpleRPC, typeof(SimpleRpcPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.UpdateLootContainerSlot, typeof(UpdateLootSlotPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.RequestToEnterGame, typeof(RequestToEnterGamePacket));
		NetPackage.packageTypeMap.Add(NetPacketType.ChunkRemove, typeof(ChunkRemovePacket));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityDestroy, typeof(EntityDestroyPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.EntitySpawn, typeof(EntitySpawnPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.PlayerId, typeof(PlayerIdPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.PlaySoundAtEntity, typeof(PlaySoundPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.DamageEntity, typeof(EntityDamagePacket));
		NetPackage.packageTypeMap.Add(NetPacketType.AddScore, typeof(AddScorePacket));
		NetPackage.packageTypeMap.Add(NetPacketType.SetBlock, typeof(SetBlocksPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityRelPosAndRotation, typeof(EntityRelPosAndRotationPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityRotation, typeof(EntityRotationPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityTeleport, typeof(EntityTeleportPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.PlayerDenied, typeof(KickPackage));
		NetPackage.packageTypeMap.Add(NetPacketType.EntityLookAt, typeof(LookAtPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.LootContainerSetEmpty, typeof(LootContainerClearPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.ClientInfo, typeof(ClientPingMessage));
		NetPackage.packageTypeMap.Add(NetPacketType.ChatMessage, typeof(ChatMessagePacket));
		NetPackage.packageTypeMap.Add(NetPacketType.GameStats, typeof(GameStatsPacket));
		NetPackage.packageTypeMap.Add(NetPacketType.WorldInfo, typeof(NetPackageWorldInfo));
	}

	public static NetPackage CreatePacket(NetPacketType _type)
	{
		// Activator.CreateInstance needs a public parameterless constructor on the mapped class.
		return (NetPackage)Activator.CreateInstance(NetPackage.packageTypeMap[_type]);
	}

	public abstract void Read(BinaryReader _reader);

	public virtual void Write(BinaryWriter _writer)
	{
		// The id is written as a full int, which starts every packet that uses this base Write.
		NetworkUtils.writeInt(_writer, (int)this.GetPacketId());
	}

	public static NetPacketType ReadPacketId(BinaryReader _reader)
	{
		// The int that is read is cut to its low byte before the cast, so ids are in effect
		// limited to 0 through 255; for example, 261 is read back as 5.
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
