/// <summary>
/// Provides a flat world: Init, after base setup, limits the chunk range to a square centred on the
/// origin. GetChunk takes each chunk from the pool, sets block type 1 below WaterLevel and sun
/// light 15 from WaterLevel upward in every column, then adds it to the chunk cache under that
/// cache's lock.
/// </summary>
public class ChunkProviderGenerateFlat : ChunkProviderDisc
{
	private int dimension;

	public ChunkProviderGenerateFlat(int _dim, string _levelName, string _gameName)
		: base(new WorldFileHeader(), _levelName, _gameName)
	{
		dimension = _dim;
	}

	public override bool IsConnected()
	{
		return true;
	}

	public override bool Init(World _worldData)
	{
		base.Init(_worldData);
		world = _worldData;
		// Integer division truncates: a dimension of 7 gives -3 to 3.
		world.ChunkMinPos.x = -dimension / 2;
		world.ChunkMinPos.y = -dimension / 2;
		world.ChunkMaxPos.x = dimension / 2;
		world.ChunkMaxPos.y = dimension / 2;
		return true;
	}

	public override void GetChunk(int _x, int _z)
	{
		Chunk chunk = Chunk.Pool.AllocSync(true);
		chunk.X = _x;
		chunk.Z = _z;
		for (int i = 0; i < WorldAccess.ChunkBlockXDim; i++)
		{
			for (int j = 0; j < WorldAccess.ChunkBlockZDim; j++)
			{
				for (int k = 0; k < WorldAccess.WaterLevel; k++)
				{
					chunk.SetBlockWithoutNotify(i, k, j, new BlockValue(1u));
				}
				for (int l = (int)WorldAccess.WaterLevel; l < WorldAccess.ChunkBlockYDim; l++)
				{
					chunk.setLight(i, l, j, 15, Chunk.LIGHT_TYPE.SUN);
				}
			}
		}
		chunk.NeedsRegeneration = true;
		chunk.NeedsDecoration = false;
		chunk.NeedsLightCalculation = false;
		lock (world.ChunkCache.GetSyncRoot())
		{
			world.ChunkCache.AddChunk(chunk);
		}
	}
}
