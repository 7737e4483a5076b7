using UnityEngine;

/// <summary>
/// What blocks see of the world: chunk dimensions, block and light lookups, block changes.
/// </summary>
public abstract class WorldAccess
{
    public const int ChunkBlockXPow = 4;
    public const int ChunkBlockYPow = 8;
    public const int ChunkBlockZPow = 4;
    public const int ChunkBlockXDim = 1 << ChunkBlockXPow;
    public const int ChunkBlockYDim = 1 << ChunkBlockYPow;
    public const int ChunkBlockZDim = 1 << ChunkBlockZPow;
    public const int ChunkBlockXDimM1 = ChunkBlockXDim - 1;
    public const int ChunkBlockYDimM1 = ChunkBlockYDim - 1;
    public const int ChunkBlockZDimM1 = ChunkBlockZDim - 1;
    public const int ChunkBlockXMask = ChunkBlockXDimM1;
    public const int ChunkBlockZMask = ChunkBlockZDimM1;
    public const int WaterLevel = 64;

    /// <summary>
    /// The crack overlay: damage 0..15 picks one of 16 columns of the crack texture.
    /// </summary>
    public static Rect MapDamageToUVRect(BlockValue _blockValue)
    {
        return new Rect(_blockValue.damage / 16f, 0f, 1f / 16f, 1f);
    }

    public static Rect MapBlockToUVRect(BlockValue _blockValue, BlockFace _face)
    {
        Block block = Block.Blocks[_blockValue.type];
        return block.GetUvRect(block.Shape.MeshIndex, _face, Vector3.zero, _blockValue);
    }

    public abstract BlockValue GetBlock(int _x, int _y, int _z);

    public BlockValue GetBlock(Vector3i _pos)
    {
        return GetBlock(_pos.x, _pos.y, _pos.z);
    }

    public abstract void SetBlockRPC(Vector3i _pos, BlockValue _blockValue);

    public abstract Chunk GetChunkFromWorldPos(int _x, int _y, int _z);

    public abstract bool IsRemote();

    public abstract bool IsEditor();

    public abstract System.Random GetRand();

    public abstract Entity GetEntity(int _entityId);

    public abstract GameManager GetGameManager();

    /// <summary>
    /// The world's block ticks.
    /// </summary>
    public abstract BlockTickManager GetWBT();

    /// <summary>
    /// 0..15; 15 is anchored to the ground.
    /// </summary>
    public byte GetStability(Vector3i _pos)
    {
        return GetStability(_pos.x, _pos.y, _pos.z);
    }

    public byte GetStability(int _x, int _y, int _z)
    {
        Chunk c = GetChunkFromWorldPos(_x, _y, _z);
        if (c == null || _y < 0 || _y >= ChunkBlockYDim)
            return 0;
        return c.GetStability(World.ToBlockXZ(_x), _y, World.ToBlockXZ(_z));
    }

    /// <summary>
    /// The brighter of sun and block light, 0..15.
    /// </summary>
    public int GetBlockLightValue(Vector3i _pos)
    {
        Chunk c = GetChunkFromWorldPos(_pos.x, _pos.y, _pos.z);
        if (c == null || _pos.y < 0 || _pos.y >= ChunkBlockYDim)
            return 0;
        int x = World.ToBlockXZ(_pos.x), z = World.ToBlockXZ(_pos.z);
        return Mathf.Max(c.getLight(x, _pos.y, z, Chunk.LIGHT_TYPE.SUN), c.getLight(x, _pos.y, z, Chunk.LIGHT_TYPE.BLOCK));
    }

    /// <summary>
    /// The brighter of sun and block light, 0..1.
    /// </summary>
    public float GetLightBrightness(Vector3i _pos)
    {
        Chunk c = GetChunkFromWorldPos(_pos.x, _pos.y, _pos.z);
        if (c == null || _pos.y < 0 || _pos.y >= ChunkBlockYDim)
            return 1f;
        int x = World.ToBlockXZ(_pos.x), z = World.ToBlockXZ(_pos.z);
        return Mathf.Max(c.getLight(x, _pos.y, z, Chunk.LIGHT_TYPE.SUN), c.getLight(x, _pos.y, z, Chunk.LIGHT_TYPE.BLOCK)) / 15f;
    }

    public bool CanBlockSeeTheSky(int _x, int _y, int _z)
    {
        Chunk c = GetChunkFromWorldPos(_x, _y, _z);
        return c != null && _y > c.GetHeight(World.ToBlockXZ(_x), World.ToBlockXZ(_z));
    }

    /// <summary>
    /// The block at the position falls down its column onto the first block below.
    /// </summary>
    public abstract void AddFallingBlock(int _x, int _y, int _z, bool _bFromGravity);
}
