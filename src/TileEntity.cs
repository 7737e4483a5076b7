using System.IO;

/// <summary>
/// Data that belongs to one block of a chunk. It is stored as its type, its position in the
/// chunk and its entity id, followed by what the subclass writes.
/// </summary>
public abstract class TileEntity
{
    protected Chunk chunk;
    public Vector3i localChunkPos;
    public int entityId;

    public TileEntity(Chunk _chunk, Vector3i _localChunkPos, int _entityId)
    {
        chunk = _chunk;
        localChunkPos = _localChunkPos;
        entityId = _entityId;
    }

    public Vector3i ToWorldPos()
    {
        return chunk.GetWorldPos() + localChunkPos;
    }

    public abstract TileEntityType GetTileEntityType();

    public virtual void UpdateTick(World world)
    {
    }

    public virtual void OnUnload(World world)
    {
    }

    public virtual void write(BinaryWriter stream)
    {
        stream.Write((int)GetTileEntityType());
        stream.Write(localChunkPos.x);
        stream.Write(localChunkPos.y);
        stream.Write(localChunkPos.z);
        stream.Write(entityId);
    }

    /// <summary>
    /// Reads what write wrote and makes the tile entity of that type.
    /// </summary>
    public static TileEntity read(BinaryReader stream, Chunk _chunk)
    {
        TileEntityType type = (TileEntityType)stream.ReadInt32();
        Vector3i pos = new Vector3i(stream.ReadInt32(), stream.ReadInt32(), stream.ReadInt32());
        int entityId = stream.ReadInt32();
        switch (type)
        {
            case TileEntityType.MobSpawner:
                return MobSpawnerTileEntity.read(stream, _chunk, pos, entityId);
            case TileEntityType.Loot:
                return LootContainer2.read(stream, _chunk, pos, entityId);
            case TileEntityType.Music:
                return SoundEmitterBlock.Read(stream, _chunk, pos, entityId);
            case TileEntityType.ItemSpawner:
                return ItemSpawnerBlock.read(stream, _chunk, pos, entityId);
            default:
                throw new IOException("Unknown tile entity type " + type);
        }
    }

    /// <summary>
    /// The first player within _dXZ blocks across and from _dYm below to _dYp above, or null.
    /// </summary>
    protected EntityPlayer checkPlayerNearby(World world, int _dXZ, int _dYm, int _dYp)
    {
        Vector3i pos = ToWorldPos();
        foreach (EntityPlayer player in world.Players.list)
        {
            Vector3i p = World.WorldToBlockPos(player.GetPosition());
            if (System.Math.Abs(p.x - pos.x) <= _dXZ && System.Math.Abs(p.z - pos.z) <= _dXZ && p.y >= pos.y - _dYm && p.y <= pos.y + _dYp)
                return player;
        }
        return null;
    }
}
