/*
 * Builds block-face meshes for chunks into caller-supplied MeshBuilder arrays. All three public
 * methods pass a local block range to BuildMeshes: GenerateChunkMeshes runs a vertex-only pass
 * over a whole chunk, RebuildChunkMeshes clears and fully rebuilds one, and BuildMeshesAround
 * splits a cube around a world point into per-chunk pieces. BuildMeshes walks each column from top
 * to bottom and gets the eight corners of each cell from CalcCubeVertices, which reads and fills a
 * per-chunk vertex-offset cache under smooth terrain. It then lets each of the six neighbours
 * decide whether its face toward the cell is drawn, coloring corners from averaged lighting.
 */
using System;
using UnityEngine;

public class ChunkMeshBuilder
{
	private IChunkAccess chunkAccess;

	/// <summary>
	/// Loaded with the target chunk and its neighbours at the start of each BuildMeshes call;
	/// smooth-terrain corner offsets are cached in its [0, 0] entry.
	/// </summary>
	private ChunkCacheNeighborChunks neighborChunks;

	/// <summary>
	/// Re-initialised for every column; [dx, y, dz] reads a block beside the current column and
	/// Chunk(dx, dz) gives the chunk holding that neighbour.
	/// </summary>
	private ChunkCacheNeighborBlocks neighborBlocks;

	/// <summary>
	/// Seven lighting samples around the current cell, filled before its faces are drawn and handed
	/// to the decoration renderers.
	/// </summary>
	private LightingAround lightingAround = new LightingAround((byte)0, (byte)0, (byte)0);

	/// <summary>
	/// Lighting lookup addressed by offsets from the position given to SetBlockCacheAndPosition;
	/// the code only uses offsets of -1, 0 and 1.
	/// </summary>
	private Lighting3DArray lightingArray = new Lighting3DArray();

	private Chunk[] chunks = new Chunk[8];

	/// <summary>
	/// Scratch buffer for the current cell's eight corners, overwritten by CalcCubeVertices for
	/// every cell and read by face and decoration rendering, so two builds running at once on one
	/// instance would overwrite each other's corners.
	/// </summary>
	private Vector3[] cubeVertices = new Vector3[8];

	public ChunkMeshBuilder(IChunkAccess world)
	{
		chunkAccess = world;
		neighborChunks = new ChunkCacheNeighborChunks(chunkAccess);
		neighborBlocks = new ChunkCacheNeighborBlocks();
	}

	/// <summary>
	/// Vertex-only pass over the whole chunk: no faces are emitted, but with smooth terrain
	/// CalcCubeVertices still fills the chunk's vertex-offset cache, which a later rebuild reads
	/// back through GetVertexOffset.
	/// </summary>
	public void GenerateChunkMeshes(Chunk chunk, MeshBuilder[] _meshes)
	{
		BuildMeshes(Vector3.zero, chunk, _meshes, Vector3i.zero, new Vector3i(WorldAccess.ChunkBlockXDimM1, WorldAccess.ChunkBlockYDimM1, WorldAccess.ChunkBlockZDimM1), _bVerticesOnly: true, _bCalcAmbientLight: false);
	}

	/// <summary>
	/// Full rebuild with ambient lighting; the chunk's existing meshes are cleared before building,
	/// and IsMeshBuilt is set once BuildMeshes returns.
	/// </summary>
	public void RebuildChunkMeshes(Chunk chunk, MeshBuilder[] _meshes)
	{
		chunk.ClearMeshes();
		BuildMeshes(Vector3.zero, chunk, _meshes, Vector3i.zero, new Vector3i(WorldAccess.ChunkBlockXDimM1, WorldAccess.ChunkBlockYDimM1, WorldAccess.ChunkBlockZDimM1), _bVerticesOnly: false, _bCalcAmbientLight: true);
		chunk.IsMeshBuilt = true;
	}

	/// <summary>
	/// Builds a cube of 2 * _radius + 1 blocks per side around the block at _worldPos, possibly
	/// across several chunks, with vertex positions relative to _worldPos. If any chunk in the XZ
	/// footprint is missing it returns at once, leaving in _meshes whatever the pieces already
	/// processed added.
	/// </summary>
	public void BuildMeshesAround(Vector3 _worldPos, int _radius, MeshBuilder[] _meshes, bool _bCalcAmbientLight)
	{
		// Lowest corner of the cube, in world block coordinates.
		Vector3i startPos = World.WorldToBlockPos(_worldPos) - new Vector3i(_radius, _radius, _radius);
		Chunk chunk = chunkAccess.GetChunkFromWorldPos(startPos);
		if (chunk == null)
		{
			return;
		}
		Vector3 chunkOrigin = chunk.GetWorldPos().ToVector3();
		// Positions end up relative to _worldPos: drawPos inside BuildMeshes is the local block
		// position plus this start-chunk offset plus offsetX and offsetZ, which add one chunk
		// width or depth for every chunk crossed.
		Vector3 drawOffset = chunkOrigin - _worldPos;
		int size = _radius * 2 + 1;
		int offsetX = 0;
		int offsetZ = 0;
		int i = 0;
		// The outer loop steps through the footprint in z and the inner one in x; both advance by
		// the span clipped to one chunk, not by one block.
		while (i < size)
		{
			offsetX = 0;
			Vector3i fromPos = Vector3i.zero;
			Vector3i toPos = Vector3i.zero;
			int j = 0;
			while (j < size)
			{
				Vector3i blockWorldPos = new Vector3i(startPos.x + j, startPos.y, startPos.z + i);
				chunk = chunkAccess.GetChunkFromWorldPos(blockWorldPos);
				if (chunk == null)
				{
					return;
				}
				fromPos = new Vector3i(World.toBlockXZ(blockWorldPos.x), World.ToBlockY(blockWorldPos.y), World.toBlockXZ(blockWorldPos.z));
				// toPos clips the remaining span to the chunk's last index. Example with a chunk X
				// size of 16 and _radius 2 (size 5): a start at local x 14 gives toPos.x = min(14
				// + 4, 15) = 15, so j advances by 2; the next chunk starts at local x 0 with
				// toPos.x = min(0 + 2, 15) = 2, so j advances by 3 to 5 and the row ends. In y the
				// span is only capped at the top index, never split.
				toPos = new Vector3i(Math.Min(fromPos.x + (size - j) - 1, WorldAccess.ChunkBlockXDimM1), Math.Min(fromPos.y + _radius * 2 + 1 - 1, WorldAccess.ChunkBlockYDimM1), Math.Min(fromPos.z + (size - i) - 1, WorldAccess.ChunkBlockZDimM1));
				BuildMeshes(new Vector3((float)offsetX, 0f, (float)offsetZ) + drawOffset, chunk, _meshes, fromPos, toPos, _bCalcAmbientLight, _bVerticesOnly: false);
				j += toPos.x - fromPos.x + 1;
				offsetX += WorldAccess.ChunkBlockXDim;
			}
			// Every chunk in a row shares the same z span, so the last one's span sets the step to
			// the next row.
			i += toPos.z - fromPos.z + 1;
			offsetZ += WorldAccess.ChunkBlockZDim;
		}
	}

	/// <summary>
	/// Integer mean of the four samples for each channel, truncated: sun values 15, 15, 12 and 10
	/// give 52 / 4 = 13. The means go to Lighting.ToColor with the face's light factor and
	/// stability percent.
	/// </summary>
	private Color AverageLightColor(Lighting _a, Lighting _b, Lighting _c, Lighting _d, float _stabilityIncline, byte _stabilityPercent, Block _block)
	{
		int block = (_a.block + _b.block + _c.block + _d.block) / 4;
		int sun = (_a.sun + _b.sun + _c.sun + _d.sun) / 4;
		return Lighting.ToColor(sun, block, _stabilityIncline, _stabilityPercent);
	}

	/// <summary>
	/// Fills _vertices with the cell's eight corners at _drawPos. With smooth terrain each corner
	/// gets an offset that is read from the current chunk's cache when possible, otherwise computed
	/// by VertexOffsetHelper.GetCornerOffset; without smooth terrain the plain cube shape is used.
	/// </summary>
	private void CalcCubeVertices(ChunkCacheNeighborChunks _chunks, ChunkCacheNeighborBlocks _blocks, Vector3 _worldPos, Vector3 _drawPos, Vector3i _localPos, Vector3[] _vertices)
	{
		if (GameConstants.smoothTerrain)
		{
			Vector3 _offset;
			float offsetYSum = 0f;
			// Each corner maps to one cache cell: corner 0 to (x, y, z), 1 to (x, y+1, z), 2 to
			// (x+1, y+1, z), 3 to (x+1, y, z), and 4 to 7 to the same cells at z+1. A corner whose
			// local x or z is 0 is always recomputed and then stored.
			if (_localPos.x == 0 || _localPos.z == 0 || !_chunks[0, 0].GetVertexOffset(_localPos.x, _localPos.y, _localPos.z, out _offset))
			{
				_offset = VertexOffsetHelper.GetCornerOffset(_blocks, _worldPos, BlockShapeCube.Cube[0]);
				_chunks[0, 0].SetVertexOffset(_localPos.x, _localPos.y, _localPos.z, _offset);
			}
			offsetYSum += _offset.y;
			_vertices[0] = BlockShapeCube.Cube[0] + _offset + _drawPos;
			if (_localPos.x == 0 || _localPos.z == 0 || !_chunks[0, 0].GetVertexOffset(_localPos.x, _localPos.y + 1, _localPos.z, out _offset))
			{
				_offset = VertexOffsetHelper.GetCornerOffset(_blocks, _worldPos, BlockShapeCube.Cube[1]);
				_chunks[0, 0].SetVertexOffset(_localPos.x, _localPos.y + 1, _localPos.z, _offset);
			}
			_vertices[1] = BlockShapeCube.Cube[1] + _offset + _drawPos;
			if (_localPos.x >= WorldAccess.ChunkBlockXDimM1 || _localPos.z == 0 || !_chunks[0, 0].GetVertexOffset(_localPos.x + 1, _localPos.y + 1, _localPos.z, out _offset))
			{
				_offset = VertexOffsetHelper.GetCornerOffset(_blocks, _worldPos, BlockShapeCube.Cube[2]);
				// A corner that would lie at x or z equal to the chunk size has no cell in this
				// chunk's cache, so it is recomputed every time and not stored.
				if (_localPos.x < WorldAccess.ChunkBlockXDimM1)
				{
					_chunks[0, 0].SetVertexOffset(_localPos.x + 1, _localPos.y + 1, _localPos.z, _offset);
				}
			}
			_vertices[2] = BlockShapeCube.Cube[2] + _offset + _drawPos;
			if (_localPos.x >= WorldAccess.ChunkBlockXDimM1 || _localPos.z == 0 || !_chunks[0, 0].GetVertexOffset(_localPos.x + 1, _localPos.y, _localPos.z, out _offset))
			{
				_offset = VertexOffsetHelper.GetCornerOffset(_blocks, _worldPos, BlockShapeCube.Cube[3]);
				if (_localPos.x < WorldAccess.ChunkBlockXDimM1)
				{
					_chunks[0, 0].SetVertexOffset(_localPos.x + 1, _localPos.y, _localPos.z, _offset);
				}
			}
			offsetYSum += _offset.y;
			_vertices[3] = BlockShapeCube.Cube[3] + _offset + _drawPos;
			if (_localPos.x == 0 || _localPos.z >= WorldAccess.ChunkBlockZDimM1 || !_chunks[0, 0].GetVertexOffset(_localPos.x, _localPos.y, _localPos.z + 1, out _offset))
			{
				_offset = VertexOffsetHelper.GetCornerOffset(_blocks, _worldPos, BlockShapeCube.Cube[4]);
				if (_localPos.z < WorldAccess.ChunkBlockZDimM1)
				{
					_chunks[0, 0].SetVertexOffset(_localPos.x, _localPos.y, _localPos.z + 1, _offset);
				}
			}
			offsetYSum += _offset.y;
			_vertices[4] = BlockShapeCube.Cube[4] + _offset + _drawPos;
			if (_localPos.x == 0 || _localPos.z >= WorldAccess.ChunkBlockZDimM1 || !_chunks[0, 0].GetVertexOffset(_localPos.x, _localPos.y + 1, _localPos.z + 1, out _offset))
			{
				_offset = VertexOffsetHelper.GetCornerOffset(_blocks, _worldPos, BlockShapeCube.Cube[5]);
				if (_localPos.z < WorldAccess.ChunkBlockZDimM1)
				{
					_chunks[0, 0].SetVertexOffset(_localPos.x, _localPos.y + 1, _localPos.z + 1, _offset);
				}
			}
			_vertices[5] = BlockShapeCube.Cube[5] + _offset + _drawPos;
			if (_localPos.x >= WorldAccess.ChunkBlockXDimM1 || _localPos.z >= WorldAccess.ChunkBlockZDimM1 || !_chunks[0, 0].GetVertexOffset(_localPos.x + 1, _localPos.y + 1, _localPos.z + 1, out _offset))
			{
				_offset = VertexOffsetHelper.GetCornerOffset(_blocks, _worldPos, BlockShapeCube.Cube[6]);
				if (_localPos.x < WorldAccess.ChunkBlockXDimM1 && _localPos.z < WorldAccess.ChunkBlockZDimM1)
				{
					_chunks[0, 0].SetVertexOffset(_localPos.x + 1, _localPos.y + 1, _localPos.z + 1, _offset);
				}
			}
			_vertices[6] = BlockShapeCube.Cube[6] + _offset + _drawPos;
			if (_localPos.x >= WorldAccess.ChunkBlockXDimM1 || _localPos.z >= WorldAccess.ChunkBlockZDimM1 || !_chunks[0, 0].GetVertexOffset(_localPos.x + 1, _localPos.y, _localPos.z + 1, out _offset))
			{
				_offset = VertexOffsetHelper.GetCornerOffset(_blocks, _worldPos, BlockShapeCube.Cube[7]);
				if (_localPos.x < WorldAccess.ChunkBlockXDimM1 && _localPos.z < WorldAccess.ChunkBlockZDimM1)
				{
					_chunks[0, 0].SetVertexOffset(_localPos.x + 1, _localPos.y, _localPos.z + 1, _offset);
				}
			}
			offsetYSum += _offset.y;
			_vertices[7] = BlockShapeCube.Cube[7] + _offset + _drawPos;
			// offsetYSum holds the y offsets of the four bottom corners 0, 3, 4 and 7, and their
			// mean is stored for the cell below. Example: -0.2, -0.4, 0 and -0.2 sum to -0.8,
			// giving -0.2.
			offsetYSum /= 4f;
			_chunks[0, 0].SetVertexYOffset(_localPos.x, _localPos.y - 1, _localPos.z, offsetYSum);
		}
		else
		{
			// Without smooth terrain the corners are only translated, and the offset cache is
			// neither read nor written.
			for (int i = 0; i < _vertices.Length; i++)
			{
				_vertices[i] = BlockShapeCube.Cube[i] + _drawPos;
			}
		}
	}

	/// <summary>
	/// Meshes the cells from _from to _to, both inclusive and in local chunk coordinates, adding
	/// _offset to every draw position. If the neighbour chunks can't be loaded it returns without
	/// building anything and without calling CopyListsToArrays.
	/// </summary>
	private void BuildMeshes(Vector3 _offset, Chunk _chunk, MeshBuilder[] _meshes, Vector3i _from, Vector3i _to, bool _bCalcAmbientLight, bool _bVerticesOnly)
	{
		if (!neighborChunks.Init(_chunk))
		{
			return;
		}
		lightingArray.SetEnabled(_bCalcAmbientLight);
		// Chunk origin in world blocks: each chunk coordinate shifted left by its ChunkBlock*Pow,
		// which multiplies it by 2 to that power.
		Vector3 chunkWorldOrigin = new Vector3((float)(_chunk.X << WorldAccess.ChunkBlockXPow), (float)(_chunk.Y << WorldAccess.ChunkBlockYPow), (float)(_chunk.Z << WorldAccess.ChunkBlockZPow));
		Vector3 drawPos = Vector3.zero;
		Vector3i localPos = Vector3i.zero;
		Vector3 blockWorldPos = Vector3.zero;
		Vector3[] faceVertices = new Vector3[4];
		Color[] faceColors = new Color[4];
		for (int i = _from.x; i <= _to.x; i++)
		{
			for (int j = _from.z; j <= _to.z; j++)
			{
				// Reset for every column; once a liquid cell is met on the way down it stays true
				// for every lower cell of that column and is passed to each renderFace.
				bool materialFlag = false;
				bool foundSolid = false;
				neighborBlocks.Init(neighborChunks, i, j);
				// Heights of this column and its four horizontal neighbours; a neighbour past the
				// chunk edge is read from the chunk returned by Chunk(dx, dz), using a wrapped
				// index.
				int height = neighborBlocks.Chunk(0, 0).GetHeight(ChunkBlockStore.GetWrappedIndex(i, j));
				int heightXp1 = neighborBlocks.Chunk(1, 0).GetHeight(ChunkBlockStore.GetWrappedIndex(i + 1, j));
				int heightZm1 = neighborBlocks.Chunk(0, -1).GetHeight(ChunkBlockStore.GetWrappedIndex(i, j - 1));
				int heightXm1 = neighborBlocks.Chunk(-1, 0).GetHeight(ChunkBlockStore.GetWrappedIndex(i - 1, j));
				int heightZp1 = neighborBlocks.Chunk(0, 1).GetHeight(ChunkBlockStore.GetWrappedIndex(i, j + 1));
				// minY is at least 1, so the y - 1 neighbour stays at 0 or above. maxY is the
				// tallest of the five heights plus one, capped at 254 so y + 1 is at most 255,
				// then capped at _to.y. Example: heights 60, 62, 58, 61 and 59 give maxY 63, the
				// cell above the tallest neighbour, from which that neighbour's top face is drawn.
				int minY = Math.Max(_from.y, 1);
				int maxY = Math.Min(Math.Max(height, Math.Max(heightXp1, Math.Max(heightZm1, Math.Max(heightXm1, heightZp1)))) + 1, 254);
				maxY = Math.Min(_to.y, maxY);
				for (int y = maxY; y >= minY; y--)
				{
					BlockValue blockValue = neighborBlocks[0, y, 0];
					if (blockValue.type != 0)
					{
						foundSolid = true;
					}
					if (!foundSolid)
					{
						height = y;
					}
					Block block = Block.Blocks[blockValue.type];
					// A skipped shape ends this cell entirely: no neighbour face toward it is
					// drawn from here, and no inner decoration either.
					if (block.Shape.isSkippedInMesh)
					{
						continue;
					}
					if (block.Material.IsLiquid)
					{
						materialFlag = true;
					}
					drawPos = new Vector3(i, y, j) + _offset;
					localPos = new Vector3i(i, y, j);
					blockWorldPos = chunkWorldOrigin + new Vector3(i, y, j);
					// Corners are computed even on the vertex-only pass, so that pass still fills
					// the smooth-terrain offset cache.
					CalcCubeVertices(neighborChunks, neighborBlocks, blockWorldPos, drawPos, localPos, cubeVertices);
					if (_bVerticesOnly)
					{
						continue;
					}
					// Lighting is positioned on this cell, and every lighting sample below is an
					// offset from it.
					lightingArray.SetBlockCacheAndPosition(neighborBlocks, localPos);
					lightingAround[LightingAround.Pos.Middle] = lightingArray[0, 0, 0];
					lightingAround[LightingAround.Pos.Xm1] = lightingArray[-1, 0, 0];
					lightingAround[LightingAround.Pos.Xp1] = lightingArray[1, 0, 0];
					lightingAround[LightingAround.Pos.Zm1] = lightingArray[0, 0, -1];
					lightingAround[LightingAround.Pos.Zp1] = lightingArray[0, 0, 1];
					lightingAround[LightingAround.Pos.Ym1] = lightingArray[0, -1, 0];
					lightingAround[LightingAround.Pos.Yp1] = lightingArray[0, 1, 0];
					// Faces are emitted for this cell's neighbours: for each direction whose bit
					// is clear in this cell's bitfield, the neighbour there decides with
					// isRenderFace whether its face toward this cell is drawn. Bits: 8 north (z -
					// 1), 4 south (z + 1), 16 east (x - 1), 32 west (x + 1), 1 the block above
					// with its Bottom face, 2 the block below with its Top face.
					int facesDrawnFullBitfield = block.Shape.getFacesDrawnFullBitfield(blockValue);
					if ((facesDrawnFullBitfield & 8) == 0)
					{
						BlockValue northValue = neighborBlocks[0, y, -1];
						Block northBlock = Block.Blocks[northValue.type];
						if (northBlock.Shape.isRenderFace(northValue, BlockFace.North, blockValue))
						{
							// A neighbour with a nonzero light value is drawn in plain white;
							// otherwise each corner color averages this cell's lighting with three
							// samples around that corner. Stability is read from the neighbour's
							// own chunk at the neighbour's coordinates.
							bool northFullBright = Block.LightValues[northValue.type] > 0;
							float _stabilityIncline = (northFullBright ? MeshBuilder.lightFactorTop : MeshBuilder.lightFactorNorth);
							byte _stabilityPercent = neighborBlocks.Chunk(0, -1).GetStability(i, y, World.toBlockXZ(j - 1));
							// Corners are picked from cubeVertices in this face's order, and each
							// one pairs with the faceColors entry at the same index.
							faceVertices[0] = cubeVertices[3];
							faceVertices[1] = cubeVertices[0];
							faceVertices[2] = cubeVertices[1];
							faceVertices[3] = cubeVertices[2];
							faceColors[0] = ((!northFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[1, 0, 0], lightingArray[1, -1, 0], lightingArray[0, -1, 0], _stabilityIncline, _stabilityPercent, northBlock) : Color.white);
							faceColors[1] = ((!northFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[-1, 0, 0], lightingArray[0, -1, 0], lightingArray[-1, -1, 0], _stabilityIncline, _stabilityPercent, northBlock) : Color.white);
							faceColors[2] = ((!northFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[-1, 1, 0], lightingArray[0, 1, 0], lightingArray[-1, 0, 0], _stabilityIncline, _stabilityPercent, northBlock) : Color.white);
							faceColors[3] = ((!northFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 1, 0], lightingArray[1, 1, 0], lightingArray[1, 0, 0], _stabilityIncline, _stabilityPercent, northBlock) : Color.white);
							northBlock.Shape.renderFace(northValue, drawPos, BlockFace.North, faceVertices, faceColors, _meshes, materialFlag);
						}
					}
					if ((facesDrawnFullBitfield & 4) == 0)
					{
						BlockValue southValue = neighborBlocks[0, y, 1];
						Block southBlock = Block.Blocks[southValue.type];
						if (southBlock.Shape.isRenderFace(southValue, BlockFace.South, blockValue))
						{
							bool southFullBright = Block.LightValues[southValue.type] > 0;
							float _stabilityIncline2 = (southFullBright ? MeshBuilder.lightFactorTop : MeshBuilder.lightFactorSouth);
							byte _stabilityPercent2 = neighborBlocks.Chunk(0, 1).GetStability(i, y, World.toBlockXZ(j + 1));
							faceVertices[0] = cubeVertices[4];
							faceVertices[1] = cubeVertices[7];
							faceVertices[2] = cubeVertices[6];
							faceVertices[3] = cubeVertices[5];
							faceColors[0] = ((!southFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[-1, 0, 0], lightingArray[0, -1, 0], lightingArray[-1, -1, 0], _stabilityIncline2, _stabilityPercent2, southBlock) : Color.white);
							faceColors[1] = ((!southFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[1, 0, 0], lightingArray[1, -1, 0], lightingArray[0, -1, 0], _stabilityIncline2, _stabilityPercent2, southBlock) : Color.white);
							faceColors[2] = ((!southFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 1, 0], lightingArray[1, 1, 0], lightingArray[1, 0, 0], _stabilityIncline2, _stabilityPercent2, southBlock) : Color.white);
							faceColors[3] = ((!southFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[-1, 1, 0], lightingArray[0, 1, 0], lightingArray[-1, 0, 0], _stabilityIncline2, _stabilityPercent2, southBlock) : Color.white);
							southBlock.Shape.renderFace(southValue, drawPos, BlockFace.South, faceVertices, faceColors, _meshes, materialFlag);
						}
					}
					if ((facesDrawnFullBitfield & 0x10) == 0)
					{
						BlockValue eastValue = neighborBlocks[-1, y, 0];
						Block eastBlock = Block.Blocks[eastValue.type];
						if (eastBlock.Shape.isRenderFace(eastValue, BlockFace.East, blockValue))
						{
							bool eastFullBright = Block.LightValues[eastValue.type] > 0;
							float _stabilityIncline3 = (eastFullBright ? MeshBuilder.lightFactorTop : MeshBuilder.lightFactorEast);
							byte _stabilityPercent3 = neighborBlocks.Chunk(-1, 0).GetStability(World.toBlockXZ(i - 1), y, j);
							faceVertices[0] = cubeVertices[0];
							faceVertices[1] = cubeVertices[4];
							faceVertices[2] = cubeVertices[5];
							faceVertices[3] = cubeVertices[1];
							faceColors[0] = ((!eastFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 0, -1], lightingArray[0, -1, 0], lightingArray[0, -1, -1], _stabilityIncline3, _stabilityPercent3, eastBlock) : Color.white);
							faceColors[1] = ((!eastFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 0, 1], lightingArray[0, -1, 0], lightingArray[0, -1, 1], _stabilityIncline3, _stabilityPercent3, eastBlock) : Color.white);
							faceColors[2] = ((!eastFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 1, 0], lightingArray[0, 1, 1], lightingArray[0, 0, 1], _stabilityIncline3, _stabilityPercent3, eastBlock) : Color.white);
							faceColors[3] = ((!eastFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 1, 0], lightingArray[0, 1, -1], lightingArray[0, 0, -1], _stabilityIncline3, _stabilityPercent3, eastBlock) : Color.white);
							eastBlock.Shape.renderFace(eastValue, drawPos, BlockFace.East, faceVertices, faceColors, _meshes, materialFlag);
						}
					}
					if ((facesDrawnFullBitfield & 0x20) == 0)
					{
						BlockValue westValue = neighborBlocks[1, y, 0];
						Block westBlock = Block.Blocks[westValue.type];
						if (westBlock.Shape.isRenderFace(westValue, BlockFace.West, blockValue))
						{
							bool westFullBright = Block.LightValues[westValue.type] > 0;
							float _stabilityIncline4 = (westFullBright ? MeshBuilder.lightFactorTop : MeshBuilder.lightFactorWest);
							byte _stabilityPercent4 = neighborBlocks.Chunk(1, 0).GetStability(World.toBlockXZ(i + 1), y, j);
							faceVertices[0] = cubeVertices[7];
							faceVertices[1] = cubeVertices[3];
							faceVertices[2] = cubeVertices[2];
							faceVertices[3] = cubeVertices[6];
							faceColors[0] = ((!westFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 0, 1], lightingArray[0, -1, 0], lightingArray[0, -1, 1], _stabilityIncline4, _stabilityPercent4, westBlock) : Color.white);
							faceColors[1] = ((!westFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 0, -1], lightingArray[0, -1, 0], lightingArray[0, -1, -1], _stabilityIncline4, _stabilityPercent4, westBlock) : Color.white);
							faceColors[2] = ((!westFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 1, 0], lightingArray[0, 1, -1], lightingArray[0, 0, -1], _stabilityIncline4, _stabilityPercent4, westBlock) : Color.white);
							faceColors[3] = ((!westFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 1, 0], lightingArray[0, 1, 1], lightingArray[0, 0, 1], _stabilityIncline4, _stabilityPercent4, westBlock) : Color.white);
							westBlock.Shape.renderFace(westValue, drawPos, BlockFace.West, faceVertices, faceColors, _meshes, materialFlag);
						}
					}
					if ((facesDrawnFullBitfield & 1) == 0)
					{
						BlockValue aboveValue = neighborBlocks[0, y + 1, 0];
						Block aboveBlock = Block.Blocks[aboveValue.type];
						if (aboveBlock.Shape.isRenderFace(aboveValue, BlockFace.Bottom, blockValue))
						{
							bool aboveFullBright = Block.LightValues[aboveValue.type] > 0;
							float _stabilityIncline5 = (aboveFullBright ? MeshBuilder.lightFactorTop : MeshBuilder.lightFactorBottom);
							byte _stabilityPercent5 = neighborBlocks.Chunk(0, 0).GetStability(i, y + 1, j);
							faceVertices[0] = cubeVertices[2];
							faceVertices[1] = cubeVertices[1];
							faceVertices[2] = cubeVertices[5];
							faceVertices[3] = cubeVertices[6];
							faceColors[0] = ((!aboveFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[1, 0, 0], lightingArray[0, 0, -1], lightingArray[1, 0, -1], _stabilityIncline5, _stabilityPercent5, aboveBlock) : Color.white);
							faceColors[1] = ((!aboveFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 0, -1], lightingArray[-1, 0, 0], lightingArray[-1, 0, -1], _stabilityIncline5, _stabilityPercent5, aboveBlock) : Color.white);
							faceColors[2] = ((!aboveFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[-1, 0, 0], lightingArray[0, 0, 1], lightingArray[-1, 0, 1], _stabilityIncline5, _stabilityPercent5, aboveBlock) : Color.white);
							faceColors[3] = ((!aboveFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[1, 0, 0], lightingArray[0, 0, 1], lightingArray[1, 0, 1], _stabilityIncline5, _stabilityPercent5, aboveBlock) : Color.white);
							aboveBlock.Shape.renderFace(aboveValue, drawPos, BlockFace.Bottom, faceVertices, faceColors, _meshes, materialFlag);
						}
					}
					if ((facesDrawnFullBitfield & 2) == 0)
					{
						BlockValue belowValue = neighborBlocks[0, y - 1, 0];
						Block belowBlock = Block.Blocks[belowValue.type];
						if (belowBlock.Shape.isRenderFace(belowValue, BlockFace.Top, blockValue))
						{
							bool belowFullBright = Block.LightValues[belowValue.type] > 0;
							float _stabilityIncline6 = (belowFullBright ? MeshBuilder.lightFactorTop : MeshBuilder.lightFactorTop);
							byte _stabilityPercent6 = neighborBlocks.Chunk(0, 0).GetStability(i, y - 1, j);
							faceVertices[0] = cubeVertices[0];
							faceVertices[1] = cubeVertices[3];
							faceVertices[2] = cubeVertices[7];
							faceVertices[3] = cubeVertices[4];
							faceColors[0] = ((!belowFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[0, 0, -1], lightingArray[-1, 0, 0], lightingArray[-1, 0, -1], _stabilityIncline6, _stabilityPercent6, belowBlock) : Color.white);
							faceColors[1] = ((!belowFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[1, 0, 0], lightingArray[0, 0, -1], lightingArray[1, 0, -1], _stabilityIncline6, _stabilityPercent6, belowBlock) : Color.white);
							faceColors[2] = ((!belowFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[1, 0, 0], lightingArray[0, 0, 1], lightingArray[1, 0, 1], _stabilityIncline6, _stabilityPercent6, belowBlock) : Color.white);
							faceColors[3] = ((!belowFullBright) ? AverageLightColor(lightingArray[0, 0, 0], lightingArray[-1, 0, 0], lightingArray[0, 0, 1], lightingArray[-1, 0, 1], _stabilityIncline6, _stabilityPercent6, belowBlock) : Color.white);
							belowBlock.Shape.renderFace(belowValue, drawPos, BlockFace.Top, faceVertices, faceColors, _meshes, materialFlag);
							// Top decorations of the block below are drawn only when its top face
							// was drawn.
							if (belowBlock.Shape.isRenderTopDecorations())
							{
								belowBlock.Shape.renderTopDecorations(belowValue, drawPos, cubeVertices, lightingAround, _meshes);
							}
						}
					}
					// Inner decorations of this cell's block are drawn whichever faces were
					// emitted, using the corners and lighting gathered for this cell.
					if (block.Shape.isRenderInnerDecoration())
					{
						block.Shape.renderInnerDecorations(blockValue, drawPos, cubeVertices, lightingAround, _meshes);
					}
				}
			}
		}
		// Runs at the end of every call, including the vertex-only pass, so BuildMeshesAround
		// converts the lists once per chunk piece.
		for (int k = 0; k < _meshes.Length; k++)
		{
			_meshes[k].CopyListsToArrays();
		}
	}
}
