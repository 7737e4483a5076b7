/// <summary>
/// Evens out the light at a chunk's edges: light of the four side neighbours that would reach
/// further into the chunk than the chunk's own light there spreads in, so the order in which
/// chunks were lit does not matter.
/// </summary>
public class LightRegenerator
{
	private World world;
	private LightProcessor lightProcessor;

	public LightRegenerator(World _world)
	{
		world = _world;
		lightProcessor = new LightProcessor(_world);
	}

	public void Stabilize(Chunk _chunk)
	{
		pullFrom(_chunk, world.GetChunk(_chunk.X - 1, _chunk.Z), 0, 0, -1, 0);
		pullFrom(_chunk, world.GetChunk(_chunk.X + 1, _chunk.Z), WorldAccess.ChunkBlockXDimM1, 0, 1, 0);
		pullFrom(_chunk, world.GetChunk(_chunk.X, _chunk.Z - 1), 0, 0, 0, -1);
		pullFrom(_chunk, world.GetChunk(_chunk.X, _chunk.Z + 1), 0, WorldAccess.ChunkBlockZDimM1, 0, 1);
	}

	/// <summary>
	/// Walks the edge of _chunk that faces _neighbour: x fixed at _x when _dx is set, else z fixed
	/// at _z.
	/// </summary>
	private void pullFrom(Chunk _chunk, Chunk _neighbour, int _x, int _z, int _dx, int _dz)
	{
		if (_neighbour == null)
			return;
		for (int i = 0; i < WorldAccess.ChunkBlockXDim; i++)
		{
			int x = _dx != 0 ? _x : i;
			int z = _dx != 0 ? i : _z;
			int nx = (x + _dx) & WorldAccess.ChunkBlockXMask;
			int nz = (z + _dz) & WorldAccess.ChunkBlockZMask;
			for (int y = 0; y < WorldAccess.ChunkBlockYDim; y++)
			{
				BlockValue bv = _chunk.GetBlock(x, y, z);
				int op = bv.type == 0 ? 0 : (Block.LightOpacities != null ? Block.LightOpacities[bv.type] : 15);
				if (op >= 15)
					continue;
				pull(_chunk, x, y, z, _neighbour.getLight(nx, y, nz, Chunk.LIGHT_TYPE.SUN) - System.Math.Max(1, op), Chunk.LIGHT_TYPE.SUN);
				pull(_chunk, x, y, z, _neighbour.getLight(nx, y, nz, Chunk.LIGHT_TYPE.BLOCK) - System.Math.Max(1, op), Chunk.LIGHT_TYPE.BLOCK);
			}
		}
	}

	private void pull(Chunk _chunk, int _x, int _y, int _z, int _value, Chunk.LIGHT_TYPE _type)
	{
		if (_value > _chunk.getLight(_x, _y, _z, _type))
			lightProcessor.SpreadLight(_chunk, _x, _y, _z, (byte)_value, _type);
	}
}
