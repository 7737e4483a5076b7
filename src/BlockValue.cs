/*
 * Packs a block's type, rotation, three meta nibbles and damage into one uint. Each property reads
 * or writes only its own bits. The lower- and upper-case properties are pairs over the same bits.
 * The decal and multi-block views reuse the meta2 and meta3 bits, so the hasDecal bit decides
 * which view applies. Equality and hashing use the whole packed value.
 */
using System;

/// <summary>
/// One block packed into 32 bits: type 0-11, rotation 12-15, meta 16-19, meta2 20-23, meta3 24-27,
/// meta4 (damage) 28-31. A decal uses the meta2 and meta3 bits.
/// </summary>
public struct BlockValue : IEquatable<BlockValue>
{
    /// <summary>
    /// 12 bits hold types 0-4095. A larger value written through type keeps only its low 12 bits,
    /// so 4097 becomes 1.
    /// </summary>
    public const uint TypeMask = 0xFFF;

    /// <summary>
    /// A raw value of 0 is type 0 with every field zero.
    /// </summary>
    public static BlockValue Air = new BlockValue(0u);

    public uint rawData;

    public BlockValue(uint _rawData)
    {
        rawData = _rawData;
    }

    private uint get(int _shift, uint _mask)
    {
        return (rawData >> _shift) & _mask;
    }

    private void set(int _shift, uint _mask, uint _v)
    {
        // Clears the field's bits and then ORs in the masked value. Setting rotation 5 clears bits
        // 12-15 and adds 5 << 12; a value of 17 would store 1.
        rawData = (rawData & ~(_mask << _shift)) | ((_v & _mask) << _shift);
    }

    public int type
    {
        get { return (int)(rawData & TypeMask); }
        set { set(0, TypeMask, (uint)value); }
    }

    public int Type { get { return type; } set { type = value; } }

    public byte rotation
    {
        get { return (byte)get(12, 15); }
        set { set(12, 15, value); }
    }

    public byte Rotation { get { return rotation; } set { rotation = value; } }

    public byte meta
    {
        get { return (byte)get(16, 15); }
        set { set(16, 15, value); }
    }

    public byte Meta { get { return meta; } set { meta = value; } }

    public byte meta2
    {
        get { return (byte)get(20, 15); }
        set { set(20, 15, value); }
    }

    public byte Meta2 { get { return meta2; } set { meta2 = value; } }

    public byte meta3
    {
        get { return (byte)get(24, 15); }
        set { set(24, 15, value); }
    }

    public byte meta4
    {
        get { return (byte)get(28, 15); }
        set { set(28, 15, value); }
    }

    public byte damage { get { return meta4; } set { meta4 = value; } }

    public byte Damage { get { return meta4; } set { meta4 = value; } }

    public bool hasDecal
    {
        get { return get(27, 1) != 0; }
        // hasDecal is the top bit of meta3 and decalFace is its low three bits, so setting either
        // one changes meta3.
        set { set(27, 1, value ? 1u : 0u); }
    }

    public BlockFace decalFace
    {
        get { return (BlockFace)get(24, 7); }
        set { set(24, 7, (uint)value); }
    }

    public byte decalTexture
    {
        get { return meta2; }
        set { meta2 = value; }
    }

    /// <summary>
    /// A part of a block larger than one cell is marked in meta3 and keeps its offset in meta and meta2.
    /// </summary>
    public bool IsMultiBlock
    {
        // A decal also sets meta3, so multi-block parts are the values with meta3 from 1 to 7.
        get { return !hasDecal && meta3 != 0; }
    }

    public int MultiBlockX { get { return meta; } }

    public int MultiBlockY { get { return meta2; } }

    /// <summary>
    /// Writes five fields into this value and returns a copy of the result. meta3 is left as it
    /// was.
    /// </summary>
    public BlockValue Set(int _type, int _meta, int _meta2, int _rotation, int _damage)
    {
        type = _type;
        meta = (byte)_meta;
        meta2 = (byte)_meta2;
        rotation = (byte)_rotation;
        damage = (byte)_damage;
        return this;
    }

    public ItemValue ToItemValue()
    {
        return new ItemValue { type = type, blockinst = meta };
    }

    /// <summary>
    /// Joint strength between this block and a neighbour: the weaker of the two materials.
    /// </summary>
    public int GetJointStrength(BlockValue _other)
    {
        // Looks up both types in Block.Blocks and returns the lower of the two material
        // durabilities.
        return Math.Min(Block.Blocks[type].Material.Durability, Block.Blocks[_other.type].Material.Durability);
    }

    public bool Equals(BlockValue _other)
    {
        // All 32 bits count, so the same type with another rotation or damage is not equal.
        return rawData == _other.rawData;
    }

    public override bool Equals(object _obj)
    {
        return _obj is BlockValue && Equals((BlockValue)_obj);
    }

    public override int GetHashCode()
    {
        return (int)rawData;
    }

    public override string ToString()
    {
        return "id=" + type + " r=" + rotation + " d=" + damage + " m=" + meta + " m2=" + meta2;
    }
}
