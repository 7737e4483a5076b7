using System;
using System.Collections.Generic;

/// <summary>
/// Sun and block light of a chunk. The sun falls down each column, losing what each block's
/// opacity takes; from there both kinds of light spread to the six neighbouring cells, losing at
/// least one level per step, also into the eight chunks around, which a spread from 15 never
/// leaves. Light of a cell is kept in the chunk (Chunk.getLight/setLight); a chunk whose light
/// changes is flagged for a new mesh.
/// </summary>
public class LightProcessor : ILightProcessor
{
	private const int cDim = WorldAccess.ChunkBlockXDim;
	private const int cAreaDim = 3 * cDim;

	private static readonly int[] dirX = { 1, -1, 0, 0, 0, 0 };
	private static readonly int[] dirY = { 0, 0, 1, -1, 0, 0 };
	private static readonly int[] dirZ = { 0, 0, 0, 0, 1, -1 };

	private World world;
	/// <summary>
	/// The chunk worked on at [1,1] and its neighbours around it; cells are addressed in area
	/// coordinates 0..47, the centre chunk covering 16..31.
	/// </summary>
	private Chunk[,] area = new Chunk[3, 3];
	private Queue<int> queue = new Queue<int>();
	private Queue<int> removeQueue = new Queue<int>();

	public LightProcessor(World _world)
	{
		world = _world;
	}

	/// <summary>
	/// Sunlight down the columns and sideways, then the light of every light-giving block.
	/// </summary>
	public void LightChunk(Chunk _chunk)
	{
		GenerateSunlight(_chunk, true);
		for (int y = 0; y < WorldAccess.ChunkBlockYDim; y++)
		{
			ChunkBlockStore layer = _chunk.GetBlockLayer(y);
			if (layer == null)
				continue;
			for (int x = 0; x < cDim; x++)
			{
				for (int z = 0; z < cDim; z++)
				{
					byte value = emission(_chunk.GetBlock(x, y, z).type);
					if (value > getLight(x + cDim, y, z + cDim, Chunk.LIGHT_TYPE.BLOCK))
					{
						setLight(x + cDim, y, z + cDim, value, Chunk.LIGHT_TYPE.BLOCK);
						queue.Enqueue(pack(x + cDim, y, z + cDim, value));
					}
				}
			}
		}
		spread(Chunk.LIGHT_TYPE.BLOCK);
	}

	/// <summary>
	/// Sets the sunlight of every column from the top; with _bSpreadLight it then spreads from
	/// each cell that is brighter than a neighbour by more than one level.
	/// </summary>
	public void GenerateSunlight(Chunk _chunk, bool _bSpreadLight)
	{
		setArea(_chunk);
		for (int x = 0; x < cDim; x++)
		{
			for (int z = 0; z < cDim; z++)
			{
				int light = 15;
				for (int y = WorldAccess.ChunkBlockYDimM1; y >= 0; y--)
				{
					light = Math.Max(0, light - opacity(x + cDim, y, z + cDim));
					_chunk.setLight(x, y, z, (byte)light, Chunk.LIGHT_TYPE.SUN);
				}
			}
		}
		if (!_bSpreadLight)
			return;
		int top = Math.Min(maxHeight() + 1, WorldAccess.ChunkBlockYDimM1);
		for (int y = 0; y <= top; y++)
		{
			for (int x = cDim; x < 2 * cDim; x++)
			{
				for (int z = cDim; z < 2 * cDim; z++)
				{
					int v = getLight(x, y, z, Chunk.LIGHT_TYPE.SUN);
					if (v > 1 && hasDarkerNeighbour(x, y, z, v, Chunk.LIGHT_TYPE.SUN))
						queue.Enqueue(pack(x, y, z, v));
				}
			}
		}
		spread(Chunk.LIGHT_TYPE.SUN);
	}

	/// <summary>
	/// The cell (local to c) gets at least lightValue, which then spreads around.
	/// </summary>
	public void SpreadLight(Chunk c, int blockX, int blockY, int blockZ, byte lightValue, Chunk.LIGHT_TYPE type)
	{
		setArea(c);
		int x = blockX + cDim, z = blockZ + cDim;
		if (lightValue > getLight(x, blockY, z, type))
			setLight(x, blockY, z, lightValue, type);
		queue.Enqueue(pack(x, blockY, z, getLight(x, blockY, z, type)));
		spread(type);
	}

	/// <summary>
	/// Takes away the light that came from the cell (local to c), which had lightValue: every cell
	/// lit by it goes dark, then the light still coming from elsewhere spreads back in.
	/// </summary>
	public void UnspreadLight(Chunk c, int x, int y, int z, byte lightValue, Chunk.LIGHT_TYPE type)
	{
		setArea(c);
		setLight(x + cDim, y, z + cDim, 0, type);
		removeQueue.Enqueue(pack(x + cDim, y, z + cDim, lightValue));
		while (removeQueue.Count > 0)
		{
			int node = removeQueue.Dequeue();
			int px = node & 63, pz = (node >> 6) & 63, py = (node >> 12) & 255, v = node >> 20;
			for (int d = 0; d < 6; d++)
			{
				int nx = px + dirX[d], ny = py + dirY[d], nz = pz + dirZ[d];
				if (!inArea(nx, ny, nz))
					continue;
				int nv = getLight(nx, ny, nz, type);
				bool fromAbove = type == Chunk.LIGHT_TYPE.SUN && d == 3 && v == 15;
				if (nv != 0 && (nv < v || (fromAbove && nv == 15)))
				{
					setLight(nx, ny, nz, 0, type);
					removeQueue.Enqueue(pack(nx, ny, nz, nv));
				}
				else if (nv != 0)
				{
					queue.Enqueue(pack(nx, ny, nz, nv));
				}
			}
		}
		spread(type);
	}

	/// <summary>
	/// Works out the sunlight of the column (local x and z in c) from the top again; cells that
	/// lose light take it away from around them and cells that gain spread it (with
	/// bSpreadLight). Without refreshSunlight the column keeps its values.
	/// </summary>
	public void RefreshSunlightAtLocalPos(Chunk c, int x, int y, bool bSpreadLight, bool refreshSunlight)
	{
		if (!refreshSunlight)
			return;
		int z = y;
		setArea(c);
		int light = 15;
		for (int py = WorldAccess.ChunkBlockYDimM1; py >= 0; py--)
		{
			light = Math.Max(0, light - opacity(x + cDim, py, z + cDim));
			int cur = c.getLight(x, py, z, Chunk.LIGHT_TYPE.SUN);
			if (cur == light)
				continue;
			if (!bSpreadLight)
			{
				c.setLight(x, py, z, (byte)light, Chunk.LIGHT_TYPE.SUN);
			}
			else if (cur > light)
			{
				UnspreadLight(c, x, py, z, (byte)cur, Chunk.LIGHT_TYPE.SUN);
				if (light > c.getLight(x, py, z, Chunk.LIGHT_TYPE.SUN))
					SpreadLight(c, x, py, z, (byte)light, Chunk.LIGHT_TYPE.SUN);
			}
			else
			{
				SpreadLight(c, x, py, z, (byte)light, Chunk.LIGHT_TYPE.SUN);
			}
		}
	}

	/// <summary>
	/// Sets the light of the cell (local to c) to what its own block and its neighbours give it,
	/// taking away or spreading the difference, and returns it.
	/// </summary>
	public byte RefreshLightAtLocalPos(Chunk c, int x, int y, int z, Chunk.LIGHT_TYPE type)
	{
		setArea(c);
		int ax = x + cDim, az = z + cDim;
		int cur = getLight(ax, y, az, type);
		int value = lightFromAround(ax, y, az, type);
		if (value < cur)
		{
			UnspreadLight(c, x, y, z, (byte)cur, type);
			value = lightFromAround(ax, y, az, type);
		}
		if (value > getLight(ax, y, az, type))
			SpreadLight(c, x, y, z, (byte)value, type);
		return (byte)getLight(ax, y, az, type);
	}

	/// <summary>
	/// What the cell's own block gives and its neighbours let through to it.
	/// </summary>
	private int lightFromAround(int _x, int _y, int _z, Chunk.LIGHT_TYPE _type)
	{
		int value = _type == Chunk.LIGHT_TYPE.BLOCK ? emission(area[1, 1].GetBlock(_x & 15, _y, _z & 15).type) : 0;
		int op = opacity(_x, _y, _z);
		if (op >= 15)
			return value;
		for (int d = 0; d < 6; d++)
		{
			int nx = _x + dirX[d], ny = _y + dirY[d], nz = _z + dirZ[d];
			if (!inArea(nx, ny, nz))
				continue;
			int nv = getLight(nx, ny, nz, _type);
			// Sunlight at full strength falls straight down without loss.
			int v = (_type == Chunk.LIGHT_TYPE.SUN && d == 2 && nv == 15) ? 15 - op : nv - Math.Max(1, op);
			value = Math.Max(value, v);
		}
		return value;
	}

	private void spread(Chunk.LIGHT_TYPE _type)
	{
		while (queue.Count > 0)
		{
			int node = queue.Dequeue();
			int x = node & 63, z = (node >> 6) & 63, y = (node >> 12) & 255, v = node >> 20;
			for (int d = 0; d < 6; d++)
			{
				int nx = x + dirX[d], ny = y + dirY[d], nz = z + dirZ[d];
				if (!inArea(nx, ny, nz))
					continue;
				int op = opacity(nx, ny, nz);
				if (op >= 15)
					continue;
				int nv = (_type == Chunk.LIGHT_TYPE.SUN && d == 3 && v == 15) ? 15 - op : v - Math.Max(1, op);
				if (nv <= getLight(nx, ny, nz, _type))
					continue;
				setLight(nx, ny, nz, (byte)nv, _type);
				if (nv > 1)
					queue.Enqueue(pack(nx, ny, nz, nv));
			}
		}
	}

	private bool hasDarkerNeighbour(int _x, int _y, int _z, int _v, Chunk.LIGHT_TYPE _type)
	{
		for (int d = 0; d < 6; d++)
		{
			int nx = _x + dirX[d], ny = _y + dirY[d], nz = _z + dirZ[d];
			if (inArea(nx, ny, nz) && getLight(nx, ny, nz, _type) < _v - 1 && opacity(nx, ny, nz) < 15)
				return true;
		}
		return false;
	}

	private void setArea(Chunk _chunk)
	{
		for (int dx = -1; dx <= 1; dx++)
		{
			for (int dz = -1; dz <= 1; dz++)
				area[dx + 1, dz + 1] = (dx == 0 && dz == 0) ? _chunk : world.GetChunk(_chunk.X + dx, _chunk.Z + dz);
		}
	}

	/// <summary>
	/// The highest layer with blocks in the area (a missing layer is all air).
	/// </summary>
	private int maxHeight()
	{
		int max = 0;
		foreach (Chunk c in area)
		{
			if (c == null)
				continue;
			for (int y = WorldAccess.ChunkBlockYDimM1; y > max; y--)
			{
				if (c.GetBlockLayer(y) != null)
				{
					max = y;
					break;
				}
			}
		}
		return max;
	}

	private bool inArea(int _x, int _y, int _z)
	{
		return _x >= 0 && _x < cAreaDim && _z >= 0 && _z < cAreaDim && _y >= 0 && _y < WorldAccess.ChunkBlockYDim && area[_x >> 4, _z >> 4] != null;
	}

	private static int pack(int _x, int _y, int _z, int _v)
	{
		return _x | (_z << 6) | (_y << 12) | (_v << 20);
	}

	private int opacity(int _x, int _y, int _z)
	{
		int type = area[_x >> 4, _z >> 4].GetBlock(_x & 15, _y, _z & 15).type;
		if (type == 0)
			return 0;
		return Block.LightOpacities != null && type < Block.LightOpacities.Length ? Block.LightOpacities[type] : 15;
	}

	private static byte emission(int _type)
	{
		return _type != 0 && Block.LightValues != null && _type < Block.LightValues.Length ? Block.LightValues[_type] : (byte)0;
	}

	private int getLight(int _x, int _y, int _z, Chunk.LIGHT_TYPE _type)
	{
		return area[_x >> 4, _z >> 4].getLight(_x & 15, _y, _z & 15, _type);
	}

	private void setLight(int _x, int _y, int _z, byte _v, Chunk.LIGHT_TYPE _type)
	{
		Chunk c = area[_x >> 4, _z >> 4];
		c.setLight(_x & 15, _y, _z & 15, _v, _type);
		c.NeedsRegeneration = true;
	}
}
