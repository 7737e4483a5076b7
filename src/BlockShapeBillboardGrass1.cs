/*
 * Draws a billboard as two crossing vertical quads through the cell centre, placed as in
 * BlockShapeBillboardCross but textured through a UV rectangle from the block, with each plane
 * added once and normal up. _scaleAdd widens each quad by that amount at both ends, makes it 1 +
 * _scaleAdd tall and lowers its base by the same amount.
 */
using UnityEngine;

public class BlockShapeBillboardGrass1 : BlockShapeBillboardAbstract
{	
	private float scaleAdd = 0.0f;
	private float scaleAddMultiplier = 1.0f;

	public BlockShapeBillboardGrass1() {
	}

	public BlockShapeBillboardGrass1(float _scaleAdd) {
        this.scaleAdd = _scaleAdd;
		this.scaleAddMultiplier = 1.0f + _scaleAdd;
		// Adds to the 0.1 or 0 set by the base constructor, e.g. _scaleAdd 0.5 gives 0.6 or 0.5.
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
        // Each quad end takes the mid height of two corner vertices minus yPosSubtract; with no
        // vertices every end stays at _drawPos.y.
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

        MeshBuilder meshDescription = _meshes[(int)this.sideAll];

        // The fetched rectangle and the four fixed UV corners serve both planes, lit from the
        // middle light sample.
        Rect uvrect = this.block.GetUvSideTextureInfo(this.sideAll, BlockFace.Top, array, _blockValue);
        meshDescription.AddSimpleTri(array[0], BlockShape.uvZero, array[1], BlockShape.uvRightBot, array[5], BlockShape.uvOne, array[4], BlockShape.uvLeftTop, Vector3.up, BlockShape.tngRight, uvrect, sunLight, blockLight);
		meshDescription.AddSimpleTri(array[3], BlockShape.uvZero, array[2], BlockShape.uvRightBot, array[6], BlockShape.uvOne, array[7], BlockShape.uvLeftTop, Vector3.up, BlockShape.tngRight, uvrect, sunLight, blockLight);
    }

}
