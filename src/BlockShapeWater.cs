/*
 * Water shape that draws each face twice unless the water level is reached, and reports no full
 * faces, no step height and no movement blocking.
 */
using UnityEngine;
public class BlockShapeWater : BlockShapeCube {
    public BlockShapeWater() {
        drawOuterFace = false;
        rotateType = 0;
    }

    public override void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _vertices, Color[] _colors, MeshBuilder[] _meshes, bool _bWaterLevelReached) {
        if (!_bWaterLevelReached) {
            // The caller's _vertices array is changed in place, so after return its first four
            // entries stay lowered and swapped.
            _vertices[0].y -= 0.12f;
            _vertices[1].y -= 0.12f;
            _vertices[2].y -= 0.12f;
            _vertices[3].y -= 0.12f;
            base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
            // Swapping 0↔1 and 2↔3 gives the order 1,0,3,2, the reverse cycle, so the second draw
            // has the opposite winding.
            Vector3 vector = _vertices[0];
            _vertices[0] = _vertices[1];
            _vertices[1] = vector;
            vector = _vertices[2];
            _vertices[2] = _vertices[3];
            _vertices[3] = vector;
            base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
        }
    }

    public override int getFacesDrawnFullBitfield(BlockValue _blockValue) {
        return 0;
    }

    public override float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace) {
        return 0f;
    }

    public override bool IsMovementBlocked(BlockValue _blockValue, BlockFace crossingFace) {
        return false;
    }

}
