/// <summary>
/// The box of the world a path search may look into; outside it every block is air.
/// </summary>
public class PathWorldRegion : IBlockAccess
{
	private World world;

	private int minX, minY, minZ, maxX, maxY, maxZ;

	public PathWorldRegion(World _world, int _x0, int _y0, int _z0, int _x1, int _y1, int _z1)
	{
		world = _world;
		minX = _x0;
		minY = _y0;
		minZ = _z0;
		maxX = _x1;
		maxY = _y1;
		maxZ = _z1;
	}

	public BlockValue GetBlock(int _x, int _y, int _z)
	{
		if (_x < minX || _x > maxX || _y < minY || _y > maxY || _z < minZ || _z > maxZ)
		{
			return BlockValue.Air;
		}
		return world.GetBlock(_x, _y, _z);
	}
}
