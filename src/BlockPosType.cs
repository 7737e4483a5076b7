/// <summary>
/// Pairs a block position with a raw block value and a light-update flag, and serializes all three.
/// Write and Read use the same order: x, y and z as 32-bit ints, the raw data as a 32-bit unsigned
/// int, then the flag as one byte, 17 bytes in all. Equality compares the position and the block
/// type only, so entries that differ elsewhere in the raw data or in the flag still count as equal.
/// The hash uses the position alone, so equal objects always hash alike.
/// </summary>
public class BlockPosType {
    public Vector3i pos;
    public bool updateLight;
    public BlockValue blockValue;

    public BlockPosType() {
    }

    public BlockPosType(int _x, int _y, int _z, uint _fullBlock) {
        pos = new Vector3i(_x, _y, _z);
        blockValue.rawData = _fullBlock;
        updateLight = false;
    }

    public BlockPosType(Vector3i _pos, uint _fullBlock) {
        pos = _pos;
        blockValue.rawData = _fullBlock;
        updateLight = false;
    }

    public BlockPosType(int _x, int _y, int _z, uint _fullBlock, bool _updateLight)
        : this(_x, _y, _z, _fullBlock) {
        updateLight = _updateLight;
    }

    public BlockPosType(Vector3i _blockPos, BlockValue _blockValue, bool _updateLight)
        : this(_blockPos.x, _blockPos.y, _blockPos.z, _blockValue.rawData, _updateLight) {
    }

    public override bool Equals(object other) {
        BlockPosType blockPosType = other as BlockPosType;
        if (object.ReferenceEquals(blockPosType, null)) {
            return false;
        }
        if (!pos.Equals(blockPosType.pos)) {
            return false;
        }
        return blockValue.type == blockPosType.blockValue.type;
    }

    public void Read(System.IO.BinaryReader _br) {
        pos = new Vector3i(_br.ReadInt32(), _br.ReadInt32(), _br.ReadInt32());
        blockValue.rawData = _br.ReadUInt32();
        updateLight = _br.ReadBoolean();
    }

    public void Write(System.IO.BinaryWriter _bw) {
        _bw.Write(pos.x);
        _bw.Write(pos.y);
        _bw.Write(pos.z);
        _bw.Write(blockValue.rawData);
        _bw.Write(updateLight);
    }

    public override int GetHashCode() {
        return pos.GetHashCode();
    }

    public static bool operator ==(BlockPosType point1, BlockPosType point2) {
        // A null left operand equals only a null right operand; otherwise Equals decides, and it
        // returns false for a null or non-BlockPosType argument.
        if (object.ReferenceEquals(point1, null)) {
            return object.ReferenceEquals(point2, null);
        }
        return point1.Equals(point2);
    }

    public static bool operator !=(BlockPosType point1, BlockPosType point2) {
        return !(point1 == point2);
    }
}
