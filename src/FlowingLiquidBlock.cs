/// <summary>
/// Simulates a spreading liquid that uses Meta as its level: 0 is a source, 1 to 7 thin out as it
/// spreads, and 8 or more marks liquid falling from above. OnBlockAdded recomputes a cell's level
/// from its four horizontal neighbours and the cell above. It then drains the cell, rewrites it and
/// schedules another update, or turns it into the static liquid. After that the liquid pours
/// downward or spreads sideways toward the nearest drop, which GetOptimalFlowDirections and
/// CalculateFlowCost find. adjacentSourceCount, flowCost and optimalFlowDirections are scratch
/// fields that are overwritten on each use.
/// </summary>
public class FlowingLiquidBlock : MetaBlockBase
{
	/// <summary>
	/// Levels at or above 8 mean falling liquid; the methods below compare against the literal 8.
	/// </summary>
	private const int FallingLevel = 8;

	/// <summary>
	/// This is Air when there is no LiquidStatic property. SetStatic overwrites its Meta every time
	/// it is used.
	/// </summary>
	private BlockValue staticLiquidBlock;

	/// <summary>
	/// Counts level-0 neighbours found by the last neighbour scan; OnBlockAdded resets it before
	/// each scan.
	/// </summary>
	private int adjacentSourceCount;

	private bool[] optimalFlowDirections;

	/// <summary>
	/// Indexed 0 = -x, 1 = +x, 2 = -z, 3 = +z; 1000 means the cell is blocked or no drop was found.
	/// </summary>
	private int[] flowCost;

	public FlowingLiquidBlock()
	{
		adjacentSourceCount = 0;
		optimalFlowDirections = new bool[4];
		flowCost = new int[4];
	}

	public override void InitSiblingBlock()
	{
		base.InitSiblingBlock();
		if (Properties.Values.ContainsKey("LiquidStatic"))
		{
			staticLiquidBlock = ItemClass.GetItem(Properties.Values["LiquidStatic"]).ToBlockValue();
		}
		else
		{
			staticLiquidBlock = BlockValue.Air;
		}
	}

	public virtual byte GetFlowLevel()
	{
		return 1;
	}

	private void SetStatic(WorldAccess world, int x, int y, int z, BlockValue blockValue)
	{
		int meta = world.GetBlock(x, y, z).Meta;
		staticLiquidBlock.Meta = (byte)meta;
		world.SetBlockRPC(new Vector3i(x, y, z), staticLiquidBlock);
	}

	private int GetSmallestNeighborFlow(WorldAccess world, Vector3i pos)
	{
		// -100 stands for no neighbour of this liquid; if it is returned, OnBlockAdded drains the
		// cell.
		int smallest = -100;
		smallest = GetSmallestFlowDecay(world, pos.x - 1, pos.y, pos.z, smallest);
		smallest = GetSmallestFlowDecay(world, pos.x + 1, pos.y, pos.z, smallest);
		smallest = GetSmallestFlowDecay(world, pos.x, pos.y, pos.z - 1, smallest);
		smallest = GetSmallestFlowDecay(world, pos.x, pos.y, pos.z + 1, smallest);
		return smallest;
	}

	public override void OnBlockAdded(WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue)
	{
		byte flowStep = GetFlowLevel();
		bool makeStatic = true;
		int x = _blockPos.x;
		int y = _blockPos.y;
		int z = _blockPos.z;
		Vector3i belowPos = _blockPos - Vector3i.up;
		BlockValue belowBlock = _world.GetBlock(belowPos);
		// A negative value means the cell does not read as this liquid; 0 means a source.
		int level = GetMatchingMeta(_world, _blockPos.x, _blockPos.y, _blockPos.z, _blockValue);
		if (level <= 0)
		{
			SetStatic(_world, x, y, z, _blockValue);
		}
		else
		{
			adjacentSourceCount = 0;
			int smallestNeighbor = GetSmallestNeighborFlow(_world, _blockPos);
			int newLevel = smallestNeighbor + flowStep;
			// With a step of 1, a neighbour at level 3 gives 4, while a neighbour at 7 gives 8,
			// which is too thin, so the cell drains to -1.
			if (newLevel >= 8 || smallestNeighbor < 0)
			{
				newLevel = -1;
			}
			BlockValue aboveBlock = _world.GetBlock(x, y + 1, z);
			// Liquid above overrides the sideways result: an existing falling level is kept, and
			// any other level L above becomes falling level L + 8.
			if (GetMatchingMeta(_world, x, y + 1, z, aboveBlock) >= 0)
			{
				int aboveLevel = GetMatchingMeta(_world, x, y + 1, z, aboveBlock);
				if (aboveLevel >= 8)
				{
					newLevel = aboveLevel;
				}
				else
				{
					newLevel = aboveLevel + 8;
				}
			}
			// Water with two or more source neighbours becomes a source itself, but only over a
			// solid cube or over source water of the same material.
			if (adjacentSourceCount >= 2 && (object)Material == (object)Block2.Water)
			{
				if (Block.Blocks[belowBlock.Type].Shape.IsSolidCube)
				{
					newLevel = 0;
				}
				else if ((object)Block.Blocks[belowBlock.Type].Material == (object)Material && belowBlock.Meta == 0)
				{
					newLevel = 0;
				}
			}
			// A changed level is written and rescheduled, so the flow keeps settling over later
			// ticks; an unchanged level turns the cell static.
			if (newLevel != level)
			{
				level = newLevel;
				if (level < 0)
				{
					_world.SetBlockRPC(_blockPos, BlockValue.Air);
				}
				else
				{
					BlockValue current = _world.GetBlock(x, y, z);
					current.Meta = (byte)level;
					_world.SetBlockRPC(_blockPos, current);
					_world.GetWBT().AddScheduledBlockUpdate(_blockPos, BlockId, GetTickRate());
				}
			}
			else if (makeStatic)
			{
				SetStatic(_world, x, y, z, _blockValue);
			}
		}
		// Pouring down comes before spreading sideways: the cell below gets level if that is
		// already falling, or level + 8 if not.
		if (level >= 0 && LiquidCanDisplaceBlock(_world, x, y - 1, z, belowBlock))
		{
			if (level >= 8)
			{
				BlockValue fallingBlock = new BlockValue((uint)BlockId);
				fallingBlock.Meta = (byte)level;
				_world.SetBlockRPC(belowPos, fallingBlock);
			}
			else
			{
				BlockValue newFallingBlock = new BlockValue((uint)BlockId);
				newFallingBlock.Meta = (byte)(level + 8);
				_world.SetBlockRPC(belowPos, newFallingBlock);
			}
		}
		else
		{
			// Flowing liquid spreads sideways only while resting on something that blocks
			// movement; a source spreads regardless.
			if (level < 0 || (level != 0 && !BlocksMovement(_world, x, y - 1, z)))
			{
				return;
			}
			bool[] directions = GetOptimalFlowDirections(_world, x, y, z);
			// Falling liquid that lands spreads as level 1. With a step of 1, level 7 would give 8
			// and stop below.
			int spreadLevel = level + flowStep;
			if (level >= 8)
			{
				spreadLevel = 1;
			}
			if (spreadLevel >= 8)
			{
				return;
			}
			if (directions[0])
			{
				TryFlowInto(_world, x - 1, y, z, spreadLevel);
			}
			if (directions[1])
			{
				TryFlowInto(_world, x + 1, y, z, spreadLevel);
			}
			if (directions[2])
			{
				TryFlowInto(_world, x, y, z - 1, spreadLevel);
			}
			if (directions[3])
			{
				TryFlowInto(_world, x, y, z + 1, spreadLevel);
			}
		}
	}

	private void TryFlowInto(WorldAccess world, int x, int y, int z, int level)
	{
		// Never overwrites this liquid, lava or a block that blocks movement.
		if (LiquidCanDisplaceBlock(world, x, y, z, world.GetBlock(x, y, z)))
		{
			BlockValue flow = new BlockValue((uint)BlockId);
			flow.Meta = (byte)level;
			world.SetBlockRPC(new Vector3i(x, y, z), flow);
		}
	}

	/// <summary>
	/// Depth-first search for the nearest sideways cell with open space beneath it. It returns the
	/// current depth as soon as a neighbour has a drop, otherwise the smallest result of deeper
	/// calls up to depth 4, or 1000 if none is found.
	/// </summary>
	private int CalculateFlowCost(WorldAccess world, int x, int y, int z, int depth, int fromDirection)
	{
		int minCost = 1000;
		for (int dir = 0; dir < 4; dir++)
		{
			// Never steps straight back the way it came: 0 and 1 are -x and +x, 2 and 3 are -z and
			// +z.
			if (dir == 0 && fromDirection == 1 || (dir == 1 && fromDirection == 0 || (dir == 2 && fromDirection == 3 || (dir == 3 && fromDirection == 2))))
			{
				continue;
			}
			int nx = x;
			int ny = y;
			int nz = z;
			if (dir == 0)
			{
				nx--;
			}
			if (dir == 1)
			{
				nx++;
			}
			if (dir == 2)
			{
				nz--;
			}
			if (dir == 3)
			{
				nz++;
			}
			// Cells that block movement and source cells of this liquid are not paths.
			if (BlocksMovement(world, nx, ny, nz) || ((object)Block.Blocks[world.GetBlock(nx, ny, nz).Type].Material == (object)Material && world.GetBlock(nx, ny, nz).Meta == 0))
			{
				continue;
			}
			if (!BlocksMovement(world, nx, ny - 1, nz))
			{
				return depth;
			}
			if (depth >= 4)
			{
				continue;
			}
			int cost = CalculateFlowCost(world, nx, ny, nz, depth + 1, dir);
			if (cost < minCost)
			{
				minCost = cost;
			}
		}
		return minCost;
	}

	/// <summary>
	/// A drop right next to the cell costs 0; other directions take the search result. Every
	/// direction tied for the lowest cost is flagged. If no direction leads to a drop, all four tie
	/// at 1000 and TryFlowInto filters out the blocked ones.
	/// </summary>
	private bool[] GetOptimalFlowDirections(WorldAccess world, int x, int y, int z)
	{
		for (int dir = 0; dir < 4; dir++)
		{
			flowCost[dir] = 1000;
			int nx = x;
			int ny = y;
			int nz = z;
			if (dir == 0)
			{
				nx--;
			}
			if (dir == 1)
			{
				nx++;
			}
			if (dir == 2)
			{
				nz--;
			}
			if (dir == 3)
			{
				nz++;
			}
			if (BlocksMovement(world, nx, ny, nz) || ((object)Block.Blocks[world.GetBlock(nx, ny, nz).Type].Material == (object)Material && world.GetBlock(nx, ny, nz).Meta == 0))
			{
				continue;
			}
			if (!BlocksMovement(world, nx, ny - 1, nz))
			{
				flowCost[dir] = 0;
			}
			else
			{
				flowCost[dir] = CalculateFlowCost(world, nx, ny, nz, 1, dir);
			}
		}
		int minCost = flowCost[0];
		for (int j = 1; j < 4; j++)
		{
			if (flowCost[j] < minCost)
			{
				minCost = flowCost[j];
			}
		}
		for (int k = 0; k < 4; k++)
		{
			optimalFlowDirections[k] = flowCost[k] == minCost;
		}
		// Returns the shared field array, which the next call overwrites.
		return optimalFlowDirections;
	}

	private bool BlocksMovement(WorldAccess world, int x, int y, int z)
	{
		BlockValue blockValue = world.GetBlock(x, y, z);
		int type = blockValue.Type;
		if (type == 0)
		{
			return false;
		}
		Block block = Block.Blocks[type];
		// Air never blocks movement; other blocks do when their step height is above 0.9, so lower
		// shapes let liquid through.
		return block.Shape.GetStepHeight(blockValue, BlockFace.None) > 0.9f;
	}

	private int GetSmallestFlowDecay(WorldAccess world, int x, int y, int z, int smallest)
	{
		BlockValue blockValue = world.GetBlock(x, y, z);
		int level = GetMatchingMeta(world, x, y, z, blockValue);
		if (level < 0)
		{
			return smallest;
		}
		if (level == 0)
		{
			// Sources are counted before falling levels become 0, so falling neighbours feed the
			// flow without counting as sources.
			adjacentSourceCount++;
		}
		if (level >= 8)
		{
			level = 0;
		}
		// For example, neighbours at 3 and then at falling level 9 give 3 and then 0.
		return (smallest >= 0 && level >= smallest) ? smallest : level;
	}

	private bool LiquidCanDisplaceBlock(WorldAccess world, int x, int y, int z, BlockValue blockValue)
	{
		Block2 material = Block.Blocks[blockValue.Type].Material;
		// Materials are compared by reference.
		if ((object)material == (object)Material)
		{
			return false;
		}
		if ((object)material == (object)Block2.Lava)
		{
			return false;
		}
		return !BlocksMovement(world, x, y, z);
	}

	public override void OnChunkBlockAdded(WorldAccess _world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue)
	{
		base.OnChunkBlockAdded(_world, _chunk, _x, _y, _z, _blockValue);
		// Only cells of this block's own type get their first scheduled update here.
		if (_blockValue.Type == BlockId)
		{
			_world.GetWBT().AddScheduledBlockUpdate(new Vector3i(_x, _y, _z), BlockId, GetTickRate());
		}
	}
}
