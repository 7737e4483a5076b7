/*
 * Draws a billboard as three double-sided quads spanning a cell enlarged by 0.2 on each side: two
 * vertical diagonal planes and one roughly horizontal plane at mid-height. Positions come only
 * from _drawPos, every face goes into the mesh picked by sideAll, and lighting uses the middle
 * sample of the surrounding light.
 */
using UnityEngine;

public class BlockShapeBillboardComplex : BlockShapeBillboardAbstract
{
	public BlockShapeBillboardComplex()
	{
	}

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        byte sunLight = _lightingAround[LightingAround.Pos.Middle].sun;
        byte blockLight = _lightingAround[LightingAround.Pos.Middle].block;
        // Corners 0–3 are the bottom at y−0.2, 4–7 the top at y+1.2, and 8–11 the mid plane at
        // y+0.5; e.g. _drawPos (10,5,20) gives corner 0 at (9.8,4.8,19.8) and corner 5 at
        // (11.2,6.2,21.21).
        Vector3[] array = new Vector3[]
        {
            new Vector3(_drawPos.x - 0.2f, _drawPos.y - 0.2f, _drawPos.z - 0.2f),
            new Vector3(_drawPos.x + 1f + 0.2f, _drawPos.y - 0.2f, _drawPos.z + 1f + 0.2f + 0.01f),
            new Vector3(_drawPos.x + 1f + 0.2f, _drawPos.y - 0.2f, _drawPos.z - 0.2f),
            new Vector3(_drawPos.x - 0.2f, _drawPos.y - 0.2f, _drawPos.z + 1f + 0.2f + 0.01f),
            new Vector3(_drawPos.x - 0.2f, _drawPos.y + 1f + 0.2f, _drawPos.z - 0.2f),
            new Vector3(_drawPos.x + 1f + 0.2f, _drawPos.y + 1f + 0.2f, _drawPos.z + 1f + 0.2f + 0.01f),
            new Vector3(_drawPos.x + 1f + 0.2f, _drawPos.y + 1f + 0.2f, _drawPos.z - 0.2f + 0.01f),
            new Vector3(_drawPos.x - 0.2f, _drawPos.y + 1f + 0.2f, _drawPos.z + 1f + 0.2f),
            new Vector3(_drawPos.x - 0.2f, _drawPos.y + 0.5f, _drawPos.z - 0.2f),
            new Vector3(_drawPos.x + 1f + 0.2f, _drawPos.y + 0.5f + 0.01f, _drawPos.z - 0.2f),
            new Vector3(_drawPos.x + 1f + 0.2f, _drawPos.y + 0.5f + 0.01f, _drawPos.z + 1f + 0.2f),
            new Vector3(_drawPos.x - 0.2f, _drawPos.y + 0.5f, _drawPos.z + 1f + 0.2f)
        };

        MeshBuilder meshDescription = _meshes[(int)this.sideAll];
        // Each quad is added twice with its corners in reverse order, so it faces both ways; this
        // pair is the diagonal plane from corner 0 to corner 1.
        meshDescription.AddFace(array[0], array[1], array[5], array[4], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        meshDescription.AddFace(array[1], array[0], array[4], array[5], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        meshDescription.AddFace(array[3], array[2], array[6], array[7], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        meshDescription.AddFace(array[2], array[3], array[7], array[6], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        // Horizontal plane, with corners 9 and 10 sitting 0.01 higher than 8 and 11.
        meshDescription.AddFace(array[8], array[9], array[10], array[11], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        meshDescription.AddFace(array[11], array[10], array[9], array[8], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
    }

}
