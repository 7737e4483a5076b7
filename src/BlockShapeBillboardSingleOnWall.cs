/*
 * Replaces the inherited quad with one unit square in the XY plane, set 0.02 along Z, just in
 * front of the block's Z = 0 face.
 */
using UnityEngine;

public class BlockShapeBillboardSingleOnWall:BlockShapeBillboardSingle
{
    public BlockShapeBillboardSingleOnWall()
    {
    }
    protected override void createVertices()
    {
        this.vertices = new Vector3[]
        {
            new Vector3(0f, 0f, 0.02f),
            new Vector3(0f, 1f, 0.02f),
            new Vector3(1f, 1f, 0.02f),
            new Vector3(1f, 0f, 0.02f),
        };
    }
}
