/*
 * Holds one flat layer of chunk cells: a 32-bit raw value per cell and a separate byte per cell,
 * both indexed by x plus z shifted by the X bit count. Writes through SetFullBlock keep two
 * counters in step: the count of non-empty cells and the count of cells whose block reports
 * IsRotated. Read and Reset replace cell data wholesale, and RecountBlocks rebuilds both counters
 * from the cells. Read picks a decoder by save version, while Write always emits four
 * little-endian bytes per cell, then the per-cell bytes unless the write is for the network.
 */
#pragma warning disable 618
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class ChunkBlockStore : IMemoryPoolableObject
{
    /// <summary>
    /// One entry per cell, laid out row by row along X, so cell (x, z) sits at x + (z &lt;&lt;
    /// sizeXBits).
    /// </summary>
    private BlockValue[] array;
    /// <summary>
    /// One byte per cell in the same layout as array; reached through the Metadata methods and
    /// saved after the block data.
    /// </summary>
    private byte[] lightmap;
    /// <summary>
    /// Bit counts are taken from WorldAccess when the store is built, so all indexing follows the
    /// size at construction time.
    /// </summary>
    private int sizeXBits;
    private int sizeZBits;

    public static int InstanceCount;
    /// <summary>
    /// Count of non-empty cells whose block's IsRotated returns true; GetFullBlockCount returns
    /// this value.
    /// </summary>
    private int _numTopSoilBlocks;

    /// <summary>
    /// Count of cells whose type is non-zero, kept in step by SetFullBlock and rebuilt by
    /// RecountBlocks.
    /// </summary>
    int numAbove;

    public ChunkBlockStore()
    {
        sizeXBits = WorldAccess.ChunkBlockXPow;
        sizeZBits = WorldAccess.ChunkBlockZPow;
        // With a bit count of 4 each side is 16 cells, which gives 256 entries in each array.
        int sizeX = 1 << sizeXBits;
        int sizeZ = 1 << sizeZBits;

        this.array = new BlockValue[sizeX * sizeZ];
        this.lightmap = new byte[sizeX * sizeZ];
    }

    public static int GetSaveBufferSize()
    {
        // Four bytes per cell: the size Write fills and the newest Read format consumes. Callers
        // allocate their save buffer with it.
        return (1 << WorldAccess.ChunkBlockXPow) * (1 << WorldAccess.ChunkBlockZPow) * 4;
    }

    public BlockValue GetBlock(int _x, int _y)
    {
        // Example with sizeXBits 4: (3, 2) maps to 3 + (2 << 4) = 35.
        return this.array[_x + (_y << this.sizeXBits)];
    }

    public BlockValue GetBlock(int _offs)
    {
        return this.array[_offs];
    }

    /// <summary>
    /// Updates block info and refreshes the number of blocks above
    /// </summary>
    /// <param name="_fullBlock">block id plus block metadata fused</param>
    public void SetFullBlock(int _x, int _y, uint _fullBlock)
    {
        // Packs (x, y) the same way GetBlock does and hands off to the offset overload.
        this.SetFullBlock(_x + (_y << this.sizeXBits), _fullBlock);
    }

    public void SetFullBlock(int _offs, uint _fullBlock)
    {
        // The previous type is read before the overwrite so the counters can compare the old block
        // with the new one.
        uint oldBlockAndMeta = (uint)this.array[_offs].type;

        // _fullBlock = id + metadata 
        this.array[_offs].rawData = _fullBlock;
        
        // only the 'id' part
        if (Block.Blocks == null) {
            return;
        }
        // Only the type bits of the new value decide the counter changes; metadata bits are
        // ignored.
        uint newBlockId = _fullBlock & BlockValue.TypeMask;
        Block oldBlock = Block.Blocks[oldBlockAndMeta];
        Block newBlock = Block.Blocks[newBlockId];
        // Empty to filled adds one to numAbove and filled to empty subtracts one, and the rotated
        // count moves with whichever block entered or left. A filled-to-filled change only shifts
        // the rotated count when IsRotated differs. Example: putting a rotated block into an empty
        // cell raises both counters by one.
        if (oldBlockAndMeta == 0 && newBlockId != 0) {
            this.numAbove++;
            if (newBlock != null && newBlock.IsRotated()) {
                this._numTopSoilBlocks++;
            }
        } else if (oldBlockAndMeta != 0 && newBlockId == 0) {
            this.numAbove--;
            if (oldBlock != null && oldBlock.IsRotated()) {
                this._numTopSoilBlocks--;
            }
        } else if (oldBlock != null && oldBlock.IsRotated() && newBlock != null && !newBlock.IsRotated()) {
            this._numTopSoilBlocks--;
        } else if (oldBlock != null && !oldBlock.IsRotated() && newBlock != null && newBlock.IsRotated()) {
            this._numTopSoilBlocks++;
        }
    }

    public byte GetMetadata(int _offs)
    {
        return this.lightmap[_offs];
    }

    public byte GetMetadata(int _x, int _y)
    {
        return this.lightmap[_x + (_y << this.sizeXBits)];
    }

    public void SetMetadata(int _x, int _y, byte _v)
    {
        this.lightmap[_x + (_y << this.sizeXBits)] = _v;
    }

    public void SetMetadata(int _offs, byte _v)
    {
        this.lightmap[_offs] = _v;
    }

    /// <summary>
    /// Resets alls blocks and light to 0
    /// </summary>
    public void Reset()
    {
        // Counters are zeroed together with the arrays so they match an all-empty store.
        Array.Clear(this.array, 0, this.array.Length);
        Array.Clear(this.lightmap, 0, this.lightmap.Length);
		numAbove = 0;
		_numTopSoilBlocks = 0;
    }

    /// <summary>
    /// Clears only the per-cell bytes; blocks and counters stay as they are.
    /// </summary>
    public void ClearMetadata()
    {
        Array.Clear(this.lightmap, 0, this.lightmap.Length);
    }

    public static int GetWrappedIndex(int _x, int _z)
    {
        // Each axis is shifted by at most one chunk width, so only coordinates within one width
        // outside the range come back in range. Example with 16-wide chunks: (-1, 16) becomes (15,
        // 0), giving index 15.
        if (_x < 0)
        {
            _x += WorldAccess.ChunkBlockXDim;
        }
        if (_z < 0)
        {
            _z += WorldAccess.ChunkBlockZDim;
        }
        if (_x >= WorldAccess.ChunkBlockXDim)
        {
            _x -= WorldAccess.ChunkBlockXDim;
        }
        if (_z >= WorldAccess.ChunkBlockZDim)
        {
            _z -= WorldAccess.ChunkBlockZDim;
        }
        return _x + (_z << WorldAccess.ChunkBlockXPow);
    }

    public static int GetLocalX(int _offset)
    {
        // Inverse of the offset packing. Example with an X bit count of 4 and a mask of 15: offset
        // 37 gives local X 5.
        return _offset & WorldAccess.ChunkBlockXMask;
    }

    public static int GetLocalZ(int _offset)
    {
        // Offset 37 with an X bit count of 4 gives local Z 2.
        return _offset >> WorldAccess.ChunkBlockXPow;
    }

    public void RecountBlocks()
    {
		// Read and Reset change cells without touching the counters, so this rebuilds both
		// counters from every cell.
		numAbove = 0;
		_numTopSoilBlocks = 0;
		int num = 1 << this.sizeXBits;
		int num2 = 1 << this.sizeZBits;
		for (int i = 0; i < num; i++)
		{
			for (int j = 0; j < num2; j++)
			{
                // A type of zero is an empty cell and is not counted.
                int blockIdx = GetBlock(i, j).type;
                if(blockIdx > 0) {
                    numAbove++;

                    Block block = Block.Blocks[blockIdx];
                    if (block.IsRotated())
                    {
                        _numTopSoilBlocks++;
                    }
                }
            }
		}
    }

    public int GetFullBlockCount()
    {
		// Returns the rotated-block count, not the count of non-empty cells.
		return this._numTopSoilBlocks;
    }

    public void Read(BinaryReader stream, BinaryFormatter formatter, uint _version, bool _bNetworkRead, byte[] _tempReadBuf)
    {
        // Versions up to 2, 3 and 4 each have their own layout; anything newer uses the four-byte
        // little-endian layout that Write produces.
        if (_version <= 2)
        {
            this.ReadVersion2Format(stream);
        }
        else if (_version <= 3)
        {
            this.ReadVersion3Format(stream, formatter);
        }
        else if (_version <= 4)
        {
            this.ReadVersion4Format(stream, formatter);
        }
        else
        {
            // The caller's buffer must hold at least four bytes per cell.
            stream.Read(_tempReadBuf, 0, (1 << this.sizeXBits) * (1 << this.sizeZBits) * 4);
            for (int i = 0; i < this.array.Length; i++)
            {
                // Byte i*4 is the lowest byte, so bytes 0D 0C 0B 0A decode to 0x0A0B0C0D.
                this.array[i].rawData 
                    = ((uint)_tempReadBuf[i * 4])
                    | (((uint)_tempReadBuf[i * 4 + 1]) << 8)
                    | (((uint)_tempReadBuf[i * 4 + 2]) << 16)
                    | (((uint)_tempReadBuf[i * 4 + 3]) << 24);
            }
        }
        // Only saves newer than version 8, and only when not read from the network, carry the
        // per-cell bytes after the block data.
        if (_version > 8 && !_bNetworkRead)
        {
            stream.Read(this.lightmap, 0, (1 << this.sizeXBits) * (1 << this.sizeZBits));
        }
    }

    public void ReadVersion3Format(BinaryReader stream, BinaryFormatter formatter)
    {
        // The binder lets only a uint[] through, so any other type name in the stream ends
        // deserialization with a SerializationException.
        BinaryFormatter safeFormatter = new BinaryFormatter();
        safeFormatter.Binder = new UIntArrayBinder();
        uint[] array = (uint[])safeFormatter.Deserialize(stream.BaseStream);
        for (int i = 0; i < array.Length; i++)
        {
            // Copies as many values as the stream held, starting from cell 0.
            this.array[i].rawData = array[i];
        }
    }

    public void ReadVersion4Format(BinaryReader stream, BinaryFormatter formatter)
    {
        // Uses the same four-byte little-endian decoding as the newest format.
        byte[] array = stream.ReadBytes((1 << this.sizeXBits) * (1 << this.sizeZBits) * 4);
        for (int i = 0; i < this.array.Length; i++)
        {
            this.array[i].rawData 
                = ((uint)array[i * 4])
                | (((uint)array[i * 4 + 1]) << 8)
                | (((uint)array[i * 4 + 2]) << 16)
                | (((uint)array[i * 4 + 3]) << 24);
            // In this layout the value stored in meta4 belongs in meta3, so it is moved there and
            // meta4 is cleared.
            this.array[i].meta3 = this.array[i].meta4;
            this.array[i].meta4 = 0;
        }
    }

    public void ReadVersion2Format(BinaryReader stream)
    {
        // Version 2 holds one type byte per cell, followed by two SmartArray sections that fill
        // meta and meta2.
        byte[] array = new byte[(1 << this.sizeXBits) * (1 << this.sizeZBits)];
        stream.Read(array, 0, (1 << this.sizeXBits) * (1 << this.sizeZBits));
        for (int i = 0; i < array.Length; i++)
        {
            this.array[i].type = array[i];
        }
        SmartArray smartArray = new SmartArray(this.sizeXBits, 0, this.sizeZBits);
        smartArray.read(stream);
        for (int j = 0; j < array.Length; j++)
        {
            // The flat index is turned back into an (x, z) pair to read the matching SmartArray
            // entry.
            this.array[j].meta = smartArray.@get(j % WorldAccess.ChunkBlockXDim, 0, j / WorldAccess.ChunkBlockZDim);
        }
        SmartArray smartArray2 = new SmartArray(this.sizeXBits, 0, this.sizeZBits);
        smartArray2.read(stream);
        for (int k = 0; k < array.Length; k++)
        {
            this.array[k].meta2 = smartArray2.@get(k % WorldAccess.ChunkBlockXDim, 0, k / WorldAccess.ChunkBlockZDim);
        }
    }

    /// <param name="_bNetworkWrite">if true, skip saving light</param>
    public void Write(BinaryWriter stream, BinaryFormatter formatter, bool _bNetworkWrite, byte[] _tempSaveBuf)
    {
        // Each raw value is split into four bytes, lowest first, which is the inverse of Read's
        // decoding.
        for (int i = 0; i < this.array.Length; i++)
        {
            uint blockOrigin = this.array[i].rawData;
            _tempSaveBuf[i * 4 + 0] = (byte)(blockOrigin & 0xff);
            _tempSaveBuf[i * 4 + 1] = (byte)((blockOrigin >> 8) & 0xff);
            _tempSaveBuf[i * 4 + 2] = (byte)((blockOrigin >> 16) & 0xff);
            _tempSaveBuf[i * 4 + 3] = (byte)((blockOrigin >> 24) & 0xff);
        }
        // The whole buffer is written, so it must be sized by GetSaveBufferSize for the output to
        // match what Read expects.
        stream.Write(_tempSaveBuf);

        // Network writes leave out the per-cell bytes, matching Read, which skips them on network
        // reads.
        if (!_bNetworkWrite) {
            stream.Write(this.lightmap);
        }
    }

    public int GetSerializedSize()
    {
        // Four bytes per block plus eight.
        return this.array.Length * 4 + 8;
    }

    private sealed class UIntArrayBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // Matches on the full type name only; the assembly name is not checked.
            if (typeName == typeof(uint[]).FullName)
            {
                return typeof(uint[]);
            }
            throw new SerializationException("Unexpected type in chunk data: " + typeName);
        }
    }

};
