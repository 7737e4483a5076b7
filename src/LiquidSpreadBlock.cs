/// <summary>
/// Static liquid that turns back into its moving form when a neighbour changes type. SetMoving
/// copies the level in Meta onto the LiquidMoving block, places it and schedules an update for it.
/// A neighbour changing to this block or to the moving liquid does not trigger this.
/// </summary>
public class LiquidSpreadBlock : MetaBlockBase
{
	private BlockValue movingLiquidBlock;

	public LiquidSpreadBlock()
	{
		SetRotated(_b: false);
	}

	public override void InitSiblingBlock()
	{
		base.InitSiblingBlock();
		if (Properties.Values.ContainsKey("LiquidMoving"))
		{
			movingLiquidBlock = ItemClass.GetItem(Properties.Values["LiquidMoving"]).ToBlockValue();
		}
		else
		{
			movingLiquidBlock = BlockValue.Air;
		}
	}

	/// <summary>
	/// Every face counts as blocked unless the material is lava.
	/// </summary>
	public override bool IsBlockedOnFace(BlockValue _blockValue, BlockFace crossingFace)
	{
		return (object)Material != (object)Block2.Lava;
	}

	public override void OnNeighborBlockChanged(World _world, Vector3i _myBlockPos, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue, Vector3i _blockPosThatChanged)
	{
		base.OnNeighborBlockChanged(_world, _myBlockPos, _newNeighborBlockValue, _oldNeighborBlockValue, _blockPosThatChanged);
		// Also requires that this cell still holds this block's type.
		if (_oldNeighborBlockValue.Type != _newNeighborBlockValue.Type && _world.GetBlock(_myBlockPos).Type == BlockId && _newNeighborBlockValue.Type != BlockId && _newNeighborBlockValue.Type != movingLiquidBlock.Type)
		{
			SetMoving(_world, _myBlockPos);
		}
	}

	private void SetMoving(World world, Vector3i pos)
	{
		int meta = world.GetBlock(pos).Meta;
		// The shared movingLiquidBlock field's Meta is overwritten each time.
		movingLiquidBlock.Meta = (byte)meta;
		world.SetBlockRPC(pos, movingLiquidBlock);
		// The update is scheduled under the moving block's type, not this block's id.
		world.GetWBT().AddScheduledBlockUpdate(pos, movingLiquidBlock.Type, GetTickRate());
	}
}
