/*
 * Draws a unit cube with the corner at (1,1,1) cut away, so a sloped face joins its three
 * neighbours. Bottom, west and south are full squares drawn with the four-point AddQuad overload.
 * The flat part of the top, the slope and the east and north sides are given as three points, each
 * with one colour from the light helpers and a damage UV rect from WorldAccess.MapDamageToUVRect.
 * GetPreviewRotation returns a fixed 90° turn about up.
 */
using UnityEngine;

public class BlockShapeWedgedInnerFull : BlockShapeWedgedCornerFull
{
    public BlockShapeWedgedInnerFull()
    {
    }

    protected override void createVertices()
    {
        // All cube corners except (1,1,1); the slope is the triangle 6,5,2, through the three
        // corners next to the missing one.
        this.vertices = new Vector3[]
        {
            new Vector3(0f, 0f, 0f),
            new Vector3(0f, 1f, 0f),
            new Vector3(1f, 1f, 0f),
            new Vector3(1f, 0f, 0f),
            new Vector3(0f, 0f, 1f),
            new Vector3(0f, 1f, 1f),
            new Vector3(1f, 0f, 1f)
        };
    }

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        byte rotation = _blockValue.rotation;
        Vector3[] vertices = this.rotateVertices(this.vertices, _drawPos, _blockValue);
        Rect uvrect = WorldAccess.MapDamageToUVRect(_blockValue);
        MeshBuilder MESH_OPAQUE = _meshes[this.meshIndex];
        Color r_top = this.lightTop(rotation, _lightingAround).ToColor();
        // Both top pieces use the Top texture: 5,1,2 lies flat on y=1 and 6,5,2 is the slope.
        MESH_OPAQUE.AddQuad(vertices[5], r_top, vertices[1], r_top, vertices[2], r_top, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.Top), uvrect, false);
        MESH_OPAQUE.AddQuad(vertices[6], r_top, vertices[5], r_top, vertices[2], r_top, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.Top), uvrect, false);
        // These three sides are whole squares, so they take the overload with block value, face
        // and light instead of per-point colours.
        MESH_OPAQUE.AddQuad(vertices[0], vertices[4], vertices[6], vertices[3], _blockValue, BlockFace.Bottom, this.lightBottom(rotation, _lightingAround), this.meshIndex);
        MESH_OPAQUE.AddQuad(vertices[1], vertices[5], vertices[4], vertices[0], _blockValue, BlockFace.West, this.lightWest(rotation, _lightingAround), this.meshIndex);
        MESH_OPAQUE.AddQuad(vertices[3], vertices[2], vertices[1], vertices[0], _blockValue, BlockFace.South, this.lightSouth(rotation, _lightingAround), this.meshIndex);
        // East and north each lose a corner to the slope, so like the top they are given as three
        // points: 6,2,3 on x=1 and 6,4,5 on z=1.
        Color r_east = this.lightEast(rotation, _lightingAround).ToColor();
        MESH_OPAQUE.AddQuad(vertices[6], r_east, vertices[2], r_east, vertices[3], r_east, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.East), uvrect, false);
        Color r_north = this.lightNorth(rotation, _lightingAround).ToColor();
        MESH_OPAQUE.AddQuad(vertices[6], r_north, vertices[4], r_north, vertices[5], r_north, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.North), uvrect, false);
    }

    public override Quaternion GetPreviewRotation()
    {
        return Quaternion.AngleAxis(90f, Vector3.up);
    }
}
