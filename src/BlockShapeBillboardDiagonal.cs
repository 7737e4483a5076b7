/*
 * Draws a billboard as two vertical diagonal quads running corner to corner across the cell, each
 * one unit tall. Without corner vertices the quads sit flat at _drawPos.y; with them the bottom
 * corners are supplied vertices 0, 7, 3 and 4 and the tops are those raised by 1. Grass-indexed
 * textures go through a UV rectangle from the block with one quad per plane, while other textures
 * go through AddFace with each plane added twice in reverse order.
 */
using UnityEngine;

public class BlockShapeBillboardDiagonal : BlockShapeBillboardAbstract
{
	public BlockShapeBillboardDiagonal()
	{
	}

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        byte sunLight = _lightingAround[LightingAround.Pos.Middle].sun;
        byte blockLight = _lightingAround[LightingAround.Pos.Middle].block;
        float _y0 = _drawPos.y;
        float _y1 = _drawPos.y;
        float _y2 = _drawPos.y;
        float _y3 = _drawPos.y;
        if(_vertices != null) {
	        _y0 = _vertices[0].y - this.yPosSubtract;
            _y1 = _vertices[7].y - this.yPosSubtract;
            _y2 = _vertices[3].y - this.yPosSubtract;
            _y3 = _vertices[4].y - this.yPosSubtract;
        }
        float heightY = 1f;
        float scaleAddMultiplier = heightY + 0.0f;

        // Base
        Vector3[] array;

        // e.g. _drawPos (10,5,20) with no vertices gives bottoms (10,5,20), (11,5,21), (11,5,20)
        // and (10,5,21), with tops at y 6.
        if (_vertices == null) {
	        array = new Vector3[]
	        {
	            new Vector3(_drawPos.x, _y0, _drawPos.z),
	            new Vector3(_drawPos.x + heightY, _y1, _drawPos.z + heightY),
	            new Vector3(_drawPos.x + heightY, _y2, _drawPos.z),
	            new Vector3(_drawPos.x, _y3, _drawPos.z + heightY),

	            new Vector3(_drawPos.x, _y0 + scaleAddMultiplier, _drawPos.z),
	            new Vector3(_drawPos.x + heightY, _y1 + scaleAddMultiplier, _drawPos.z + heightY),
	            new Vector3(_drawPos.x + heightY, _y2 + scaleAddMultiplier, _drawPos.z),
	            new Vector3(_drawPos.x, _y3 + scaleAddMultiplier, _drawPos.z + heightY)
	        };
    	} else {
	        // Top corners add 1 to each supplied vertex's y, so a sloped base keeps the quads one
	        // unit tall everywhere.
	        array = new Vector3[]
	        {
	        	_vertices[0], // left: 0,0,0
	            _vertices[7], // right: 1,0,1
	            _vertices[3], // back: 1,0,0
	            _vertices[4], // front: 0,0,1
	            new Vector3(_vertices[0].x, _vertices[0].y + scaleAddMultiplier, _vertices[0].z),
	            new Vector3(_vertices[7].x, _vertices[7].y + scaleAddMultiplier, _vertices[7].z),
	            new Vector3(_vertices[3].x, _vertices[3].y + scaleAddMultiplier, _vertices[3].z),
	            new Vector3(_vertices[4].x, _vertices[4].y + scaleAddMultiplier, _vertices[4].z)
	        };
    	}

        MeshBuilder meshDescription = _meshes[(int)this.sideAll];
        // Grass-indexed shapes fetch one UV rectangle for the whole block and map its four corners
        // onto each plane with normal up and tangent right; only the first corner order is added
        // for each plane.
        if (this.sideAll == AtlasRegistry.GrassIndex) {
        	Rect uvrect = this.block.GetUvSideTextureInfo(this.sideAll, BlockFace.Top, array, _blockValue);
        	meshDescription.AddSimpleTri(array[0], BlockShape.uvZero, array[1], BlockShape.uvRightBot, array[5], BlockShape.uvOne, array[4], BlockShape.uvLeftTop, Vector3.up, BlockShape.tngRight, uvrect, sunLight, blockLight);
        	meshDescription.AddSimpleTri(array[3], BlockShape.uvZero, array[2], BlockShape.uvRightBot, array[6], BlockShape.uvOne, array[7], BlockShape.uvLeftTop, Vector3.up, BlockShape.tngRight, uvrect, sunLight, blockLight);
        } else {
	        // Other textures use AddFace with the block value and texture index, adding each plane
	        // twice: the 0–1 diagonal, then the 3–2 diagonal.
	        meshDescription.AddFace(array[0], array[1], array[5], array[4], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
	        meshDescription.AddFace(array[1], array[0], array[4], array[5], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
	        meshDescription.AddFace(array[3], array[2], array[6], array[7], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
	        meshDescription.AddFace(array[2], array[3], array[7], array[6], _blockValue, MeshBuilder.defaultNormal, BlockFace.Top, sunLight, blockLight, (int)this.sideAll);
        }
    }

}
