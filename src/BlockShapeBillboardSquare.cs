/*
 * Builds a crossed billboard from six quads in the block's cell: two run along the cell's
 * diagonals, and four stand near the low and high X and Z edges and lean 0.3 outward at the top.
 * The base height follows the corner vertices passed in when there are any, and the top sits one
 * unit above it. Each quad is added twice with reversed vertex order to the mesh chosen by
 * meshIndex, all lit by the middle cell's sun and block light.
 */
using UnityEngine;

public class BlockShapeBillboardSquare:BlockShapeBillboardAbstract
{
    public BlockShapeBillboardSquare()
    {
    }
    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        // Light is sampled once from the middle cell and shared by every quad, so the whole
        // billboard is lit evenly.
        byte sun = _lightingAround[LightingAround.Pos.Middle].sun;
        byte block = _lightingAround[LightingAround.Pos.Middle].block;
        float num = _drawPos.y;
        float num2 = _drawPos.y;
        float num3 = _drawPos.y;
        float num4 = _drawPos.y;
        // Without corner vertices the base stays at the draw position's height; with them, four
        // heights are taken at the midpoints of edges 0-3, 3-7, 0-4 and 4-7, each lowered by
        // yPosSubtract.
        if (_vertices != null)
        {
            num = _vertices[0].y + (_vertices[3].y - _vertices[0].y) * 0.5f - this.yPosSubtract;
            num2 = _vertices[3].y + (_vertices[7].y - _vertices[3].y) * 0.5f - this.yPosSubtract;
            num3 = _vertices[0].y + (_vertices[4].y - _vertices[0].y) * 0.5f - this.yPosSubtract;
            num4 = _vertices[4].y + (_vertices[7].y - _vertices[4].y) * 0.5f - this.yPosSubtract;
        }
        // GameUtils.Lerp folds the four edge heights into the single base height used by every
        // bottom point.
        float num5 = GameUtils.Lerp(num, num2, num3, num4);
        float num6 = num5 + 1f;
        // Six quads of four points each: 0-7 span the two diagonals, 8-15 stand 0.2 in from the
        // low X and Z edges and 16-23 at 0.8. Top points shift by 0.3, so points 8 and 12 share X
        // but go from Z+0.2 at the bottom to Z-0.1 at the top, which makes that plane lean
        // outward.
        Vector3[] array = new Vector3[]
        {
            new Vector3(_drawPos.x, num5, _drawPos.z),
            new Vector3(_drawPos.x + 1f, num5, _drawPos.z + 1f),
            new Vector3(_drawPos.x + 1f, num5, _drawPos.z),
            new Vector3(_drawPos.x, num5, _drawPos.z + 1f),
            new Vector3(_drawPos.x + 0.3f, num6, _drawPos.z),
            new Vector3(_drawPos.x + 1f, num6, _drawPos.z + 1f - 0.3f),
            new Vector3(_drawPos.x + 1f, num6, _drawPos.z),
            new Vector3(_drawPos.x, num6, _drawPos.z + 1f),
            new Vector3(_drawPos.x, num5, _drawPos.z + 0.2f),
            new Vector3(_drawPos.x + 0.7f, num5, _drawPos.z + 0.2f),
            new Vector3(_drawPos.x + 0.2f, num5, _drawPos.z),
            new Vector3(_drawPos.x + 0.2f, num5, _drawPos.z + 0.7f),
            new Vector3(_drawPos.x, num6, _drawPos.z + 0.2f - 0.3f),
            new Vector3(_drawPos.x + 0.7f, num6, _drawPos.z + 0.2f - 0.3f),
            new Vector3(_drawPos.x + 0.2f - 0.3f, num6, _drawPos.z),
            new Vector3(_drawPos.x + 0.2f - 0.3f, num6, _drawPos.z + 0.7f),
            new Vector3(_drawPos.x + 0.3f, num5, _drawPos.z + 0.8f),
            new Vector3(_drawPos.x + 1f, num5, _drawPos.z + 0.8f),
            new Vector3(_drawPos.x + 0.8f, num5, _drawPos.z),
            new Vector3(_drawPos.x + 0.8f, num5, _drawPos.z + 0.7f),
            new Vector3(_drawPos.x + 0.3f, num6, _drawPos.z + 0.8f + 0.3f),
            new Vector3(_drawPos.x + 1f, num6, _drawPos.z + 0.8f + 0.3f),
            new Vector3(_drawPos.x + 0.8f + 0.3f, num6, _drawPos.z),
            new Vector3(_drawPos.x + 0.8f + 0.3f, num6, _drawPos.z + 0.7f)
        };
        MeshBuilder meshDescription = _meshes[this.meshIndex];
        // Each quad is added twice with its vertex order reversed (0,1,5,4 then 1,0,4,5), so it is
        // built from both sides; every call passes BlockFace.Bottom whatever the quad's direction.
        meshDescription.AddDoubleSidedTriangle(array[0], array[1], array[5], array[4], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[1], array[0], array[4], array[5], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[3], array[2], array[6], array[7], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[2], array[3], array[7], array[6], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        // The two planes near the low X and Z edges, leaning toward negative Z and negative X.
        meshDescription.AddDoubleSidedTriangle(array[8], array[9], array[13], array[12], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[9], array[8], array[12], array[13], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[11], array[10], array[14], array[15], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[10], array[11], array[15], array[14], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        // The two planes near the high X and Z edges, at 0.8, leaning the other way toward
        // positive Z and positive X.
        meshDescription.AddDoubleSidedTriangle(array[16], array[17], array[21], array[20], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[17], array[16], array[20], array[21], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[19], array[18], array[22], array[23], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
        meshDescription.AddDoubleSidedTriangle(array[18], array[19], array[23], array[22], _blockValue, MeshBuilder.meshTangents, BlockFace.Bottom, sun, block, this.meshIndex);
    }
}
