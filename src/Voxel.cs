/*
 * Raycast first walks the block grid one cell at a time in raycastBlocks, and hitCell records the
 * first block whose shape bounds the ray crosses. A physics raycast is then cast along the same
 * shifted ray, and it replaces the block result only if its collider is strictly nearer. The
 * static result is cleared on each call, so read it before the next raycast.
 */
using UnityEngine;

/// <summary>
/// Casts rays into the block grid. The last result stays in voxelRayHitInfo.
/// </summary>
public class Voxel
{
	public static WorldRayHitInfo voxelRayHitInfo = new WorldRayHitInfo();

	public static bool Raycast(World _world, Vector3 _origin, Vector3 _direction, float _distance)
	{
		// Default layers, no edit mode, blocks with either flag bit, and no start offset.
		return Raycast(_world, new Ray(_origin, _direction), _distance, Physics.DefaultRaycastLayers, false, Block.FlagBit1 | Block.FlagBit2, 0f);
	}

	/// <summary>
	/// Walks the cells along the ray, starting _startOffset along it, and takes the first block
	/// whose flags meet _blockFlagMask (any non-air block in edit mode) and whose shape bounds the
	/// ray crosses within _distance; a collider on _layerMask that is nearer wins over the block.
	/// </summary>
	public static bool Raycast(World _world, Ray _ray, float _distance, int _layerMask, bool _bEditMode, int _blockFlagMask, float _startOffset)
	{
		voxelRayHitInfo.Clear();
		// Distances in the result are measured from this shifted origin, not the caller's.
		Ray ray = new Ray(_ray.origin + _ray.direction * _startOffset, _ray.direction);
		raycastBlocks(_world, ray, _distance, _bEditMode, _blockFlagMask);
		RaycastHit hit;
		// Squared distances are compared because the block hit stores only distanceSq.
		if (Physics.Raycast(ray, out hit, _distance, _layerMask) && (!voxelRayHitInfo.hit || hit.distance * hit.distance < voxelRayHitInfo.distanceSq))
		{
			voxelRayHitInfo.hit = true;
			voxelRayHitInfo.tag = hit.transform.tag;
			voxelRayHitInfo.transform = hit.transform;
			voxelRayHitInfo.point = hit.point;
			voxelRayHitInfo.distanceSq = hit.distance * hit.distance;
			// A collider hit reports the cell holding its point, with air as the value and no
			// face.
			voxelRayHitInfo.blockPos = World.worldToBlockPos(hit.point);
			voxelRayHitInfo.blockValue = BlockValue.Air;
			voxelRayHitInfo.blockFace = BlockFace.None;
		}
		return voxelRayHitInfo.hit;
	}

	private static void raycastBlocks(World _world, Ray _ray, float _distance, bool _bEditMode, int _blockFlagMask)
	{
		Vector3 o = _ray.origin;
		Vector3 d = _ray.direction;
		int[] cell = new int[] { Mathf.FloorToInt(o.x), Mathf.FloorToInt(o.y), Mathf.FloorToInt(o.z) };
		int[] step = new int[3];
		float[] tMax = new float[3];
		float[] tDelta = new float[3];
		for (int i = 0; i < 3; i++)
		{
			// Grid traversal: tMax is the ray distance to the next cell boundary on each axis, and
			// tDelta is one cell's length along the ray. An axis the ray runs parallel to never
			// advances. Example: origin x 2.25 and direction x 0.5 give step 1, tMax (3-2.25)/0.5
			// = 1.5 and tDelta 2.
			step[i] = d[i] > 0f ? 1 : (d[i] < 0f ? -1 : 0);
			tDelta[i] = step[i] != 0 ? Mathf.Abs(1f / d[i]) : float.PositiveInfinity;
			tMax[i] = step[i] > 0 ? (cell[i] + 1 - o[i]) / d[i] : (step[i] < 0 ? (cell[i] - o[i]) / d[i] : float.PositiveInfinity);
		}
		float t = 0f;
		// Stops once the next boundary lies past _distance.
		while (t <= _distance)
		{
			// Cells above or below the world's height are stepped through without a test, so a ray
			// from outside can still enter.
			if (cell[1] >= 0 && cell[1] < WorldAccess.ChunkBlockYDim && hitCell(_world, _ray, _distance, _bEditMode, _blockFlagMask, new Vector3i(cell[0], cell[1], cell[2])))
			{
				return;
			}
			// Crosses the nearest boundary; on a tie the later axis moves (z before y before x).
			int axis = (tMax[0] < tMax[1]) ? (tMax[0] < tMax[2] ? 0 : 2) : (tMax[1] < tMax[2] ? 1 : 2);
			t = tMax[axis];
			cell[axis] += step[axis];
			tMax[axis] += tDelta[axis];
		}
	}

	private static bool hitCell(World _world, Ray _ray, float _distance, bool _bEditMode, int _blockFlagMask, Vector3i _pos)
	{
		BlockValue blockValue = _world.GetBlock(_pos);
		// Type 0 is never hit.
		if (blockValue.type == 0)
		{
			return false;
		}
		Block block = Block.Blocks[blockValue.type];
		// Outside edit mode, the block needs at least one flag from the mask.
		if (!_bEditMode && (block.Flags & _blockFlagMask) == 0)
		{
			return false;
		}
		Bounds[] bounds = block.Shape.GetBounds(blockValue);
		float best = float.PositiveInfinity;
		Bounds bestBounds = default(Bounds);
		for (int i = 0; i < bounds.Length; i++)
		{
			Bounds b = bounds[i];
			// Shape bounds are block-local, so each box is moved to the cell before the test.
			b.center += _pos.ToVector3();
			float dist;
			if (b.IntersectRay(_ray, out dist) && dist <= _distance && dist < best)
			{
				best = dist;
				bestBounds = b;
			}
		}
		if (float.IsPositiveInfinity(best))
		{
			return false;
		}
		voxelRayHitInfo.hit = true;
		voxelRayHitInfo.tag = "WorldMesh";
		voxelRayHitInfo.point = _ray.GetPoint(best);
		voxelRayHitInfo.distanceSq = best * best;
		voxelRayHitInfo.blockPos = _pos;
		voxelRayHitInfo.blockValue = blockValue;
		// The face comes from the box that was hit, not from the whole cell.
		voxelRayHitInfo.blockFace = faceAt(bestBounds, voxelRayHitInfo.point);
		return true;
	}

	/// <summary>
	/// The face of _b whose plane _p lies nearest to.
	/// </summary>
	private static BlockFace faceAt(Bounds _b, Vector3 _p)
	{
		float[] dist = new float[]
		{
			Mathf.Abs(_p.y - _b.max.y),
			Mathf.Abs(_p.y - _b.min.y),
			Mathf.Abs(_p.z - _b.max.z),
			Mathf.Abs(_p.x - _b.min.x),
			Mathf.Abs(_p.z - _b.min.z),
			Mathf.Abs(_p.x - _b.max.x)
		};
		// A tie keeps the earlier entry, and the index is cast directly to BlockFace, so the array
		// order must match that enum.
		int face = 0;
		for (int i = 1; i < 6; i++)
		{
			if (dist[i] < dist[face])
			{
				face = i;
			}
		}
		return (BlockFace)face;
	}
}
