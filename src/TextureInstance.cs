/// <summary>
/// Holds either one texture id for all sides or six per-side ids, and each setter switches between
/// these modes. In per-side mode, GetTextureId asks the block type's shape to turn the requested
/// side and the block's rotation into an index into the six-entry array.
/// </summary>
internal class TextureInstance
{
    public TextureInstance()
    {
    }

    public void SetTextureId(int _texId)
    {
        this.bTextureForEachSide = false;
        this.textureId = _texId;
    }

    public void SetTextureId(BlockFace _side, int _texId)
    {
        this.bTextureForEachSide = true;
        if (this.textureIdPerSide == null)
        {
            this.textureIdPerSide = new int[6];
        }
        this.textureIdPerSide[(int)_side] = _texId;
    }

    public int GetTextureId(BlockValue _blockValue, BlockFace _side)
    {
        if (this.bTextureForEachSide)
        {
            int num = Block.Blocks[_blockValue.type].Shape.MapSideAndRotationToTextureIdx(_blockValue, _side);
            return this.textureIdPerSide[num];
        }
        return this.textureId;
    }

    private int textureId;

    private int[] textureIdPerSide;

    public bool bTextureForEachSide;
}
