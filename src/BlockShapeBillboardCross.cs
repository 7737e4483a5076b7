/*
 * Draws a billboard as two crossing vertical quads through the cell centre, one along X and one
 * along Z, each added twice with reversed corner order so it faces both ways. An optional scale
 * widens each quad by _scaleAdd at both ends, makes it 1 + _scaleAdd tall and sinks its base by
 * the same amount. Movement through the shape is never blocked.
 */
using UnityEngine;

public class BlockShapeBillboardCross : BlockShapeBillboardAbstract
{	
	private float scaleAdd = 0.0f;
	private float scaleAddMultiplier = 1.0f;

	public BlockShapeBillboardCross() {
	}

	public BlockShapeBillboardCross(float _scaleAdd) {
        this.scaleAdd = _scaleAdd;
		this.scaleAddMultiplier = 1.0f + _scaleAdd;
		// The base constructor has already set yPosSubtract to 0.1 or 0, so with _scaleAdd 0.2 it
		// becomes 0.3 or 0.2.
		this.yPosSubtract = yPosSubtract + _scaleAdd;
	}

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        byte sunLight = _lightingAround[LightingAround.Pos.Middle].sun;
        byte blockLight = _lightingAround[LightingAround.Pos.Middle].block;
        float _y0 = _drawPos.y;
        float _y1 = _drawPos.y;
        float _y2 = _drawPos.y;
        float _y3 = _drawPos.y;
        // With corner vertices, each quad end sits at the mid height of two corners minus
        // yPosSubtract, e.g. corners 0 and 4 at 5 and 5.4 with offset 0.1 give _y0 5.1; without
        // them every end stays at _drawPos.y.
        if(_vertices != null) {
	        _y0 = _vertices[0].y + (_vertices[4].y - _vertices[0].y) * 0.5f - this.yPosSubtract;
	        _y1 = _vertices[3].y + (_vertices[7].y - _vertices[3].y) * 0.5f - this.yPosSubtract;
	        _y2 = _vertices[0].y + (_vertices[3].y - _vertices[0].y) * 0.5f - this.yPosSubtract;
	        _y3 = _vertices[4].y + (_vertices[7].y - _vertices[4].y) * 0.5f - this.yPosSubtract;
        }
        // Base
        Vector3[] array = new Vector3[]
        {
            new Vector3(_drawPos.x - this.scaleAdd, _y0, _drawPos.z + 0.5f),
            new Vector3(_drawPos.x + 1f + this.scaleAdd, _y1, _drawPos.z + 0.5f),
            new Vector3(_drawPos.x + 0.5f, _y2, _drawPos.z - this.scaleAdd),
            new Vector3(_drawPos.x + 0.5f, _y3, _drawPos.z + 1f + this.scaleAdd),

            new Vector3(_drawPos.x - this.scaleAdd, _y0 + this.scaleAddMultiplier, _drawPos.z + 0.5f),
            new Vector3(_drawPos.x + 1f + this.scaleAdd, _y1 + this.scaleAddMultiplier, _drawPos.z + 0.5f),
            new Vector3(_drawPos.x + 0.5f, _y2 + this.scaleAddMultiplier, _drawPos.z - this.scaleAdd),
            new Vector3(_drawPos.x + 0.5f, _y3 + this.scaleAddMultiplier, _drawPos.z + 1f + this.scaleAdd)
        };

        // Top corners sit scaleAddMultiplier above their own base, so a sloped base keeps a
        // constant quad height.
        MeshBuilder meshDescription = _meshes[(int)this.sideAll];
        meshDescription.AddFace(array[0], array[1], array[5], array[4], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        meshDescription.AddFace(array[1], array[0], array[4], array[5], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        meshDescription.AddFace(array[3], array[2], array[6], array[7], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        meshDescription.AddFace(array[2], array[3], array[7], array[6], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace)
    {
        return false;
    }

}
