/*
 * Draws a roof's outer corner piece from five vertices: a square base and an apex above the origin
 * corner, turned by the parent's rotation. It replaces the parent's six-face box with one quad for
 * the base and four triangles, which are the two upright sides and the two slopes. Bounds, step
 * height and rotation steps come from the parent, worked out over these five vertices.
 */
using UnityEngine;

/// <summary>
/// The outer corner of a roof: a square base whose two sloped faces rise to the top of the (0,0)
/// corner edge, so the x=0 and z=0 sides are upright triangles.
/// </summary>
public class BlockShapeWedgedCornerFull : BlockShapeRotatedAbstract
{
	public BlockShapeWedgedCornerFull()
	{
		drawOuterFace = false;
		drawInnerFace = false;
	}

	protected override void createVertices()
	{
		// Indices 0-3 go round the base square and index 4 is the apex above index 0; renderFull
		// picks faces by these indices.
		vertices = new Vector3[]
		{
			new Vector3(0f, 0f, 0f),
			new Vector3(1f, 0f, 0f),
			new Vector3(1f, 0f, 1f),
			new Vector3(0f, 0f, 1f),
			new Vector3(0f, 1f, 0f)
		};
	}

	public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
	{
		byte rotation = _blockValue.rotation;
		Vector3[] v = rotateVertices(vertices, _drawPos, _blockValue);
		Rect damage = WorldAccess.MapDamageToUVRect(_blockValue);
		MeshBuilder mesh = _meshes[meshIndex];
		mesh.AddQuad(v[0], v[3], v[2], v[1], _blockValue, BlockFace.Bottom, lightBottom(rotation, _lightingAround), meshIndex);
		Color c = lightWest(rotation, _lightingAround).ToColor();
		// Each triangle uses the three-point AddQuad form with the same colour at every corner.
		// Its texture is the one for the face it has before turning.
		mesh.AddQuad(v[3], c, v[0], c, v[4], c, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.West), damage, false);
		c = lightSouth(rotation, _lightingAround).ToColor();
		mesh.AddQuad(v[0], c, v[1], c, v[4], c, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.South), damage, false);
		c = lightTop(rotation, _lightingAround).ToColor();
		mesh.AddQuad(v[1], c, v[2], c, v[4], c, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.Top), damage, false);
		mesh.AddQuad(v[2], c, v[3], c, v[4], c, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.Top), damage, false);
	}

	public override Quaternion GetPreviewRotation()
	{
		return Quaternion.AngleAxis(180f, Vector3.up);
	}
}
