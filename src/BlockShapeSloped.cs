/*
 * Draws a wedge that is full height along one side of the block and slopes to the floor on the
 * opposite side; rotations 0 to 3 put the tall side at west, north, east and south in that order.
 * isRenderFace picks which cube faces exist, renderFace draws them as quads or triangles, and
 * renderInnerDecorations adds the sloped surface. renderFull instead builds its own fixed wedge.
 * GetBounds approximates the slope with two stacked boxes, and the step-height helpers give a low
 * step across only one face.
 */
using UnityEngine;

public class BlockShapeSloped : BlockShapeCube
{
  /// <summary>
  /// Peak height of the wedge as a fraction of the block; GetBounds and renderFull both scale by
  /// it.
  /// </summary>
  protected float height;
  /// <summary>
  /// Offset added to the raised corners of the sloped faces. It is zero as set here, so those
  /// additions leave the vertices where they are.
  /// </summary>
  protected Vector3 addHeight;

    public BlockShapeSloped()
    {
        // Holds two slots that every GetBounds call refills and then returns to the caller.
        boundsArr = new Bounds[2];
        height = 1.0f;
        addHeight = new Vector3(0, 0.0f, 0.0f);
        drawOuterFace = false;
        bIsGrassBlockSubstitute = true;
    }

    public override bool isRenderFace(BlockValue _blockValue, BlockFace _face, BlockValue _adjBlockValue)
    {
        // The floor is always drawn and the top never, since the slope takes its place. For the
        // sides, each rotation leaves out only the face on its low edge, and rotations other than
        // 0 to 3 draw only the bottom.
        if (_face == BlockFace.Bottom) // bottom -- always
            return true;
        if (_face == BlockFace.Top) // top -- never
            return false;
        switch (_blockValue.rotation)
        {
            case 0: return (_face == BlockFace.West) || (_face == BlockFace.North) || (_face == BlockFace.South);
            case 3: return (_face == BlockFace.South) || (_face == BlockFace.East) || (_face == BlockFace.West);
            case 2: return (_face == BlockFace.East) || (_face == BlockFace.North) || (_face == BlockFace.South);
            case 1: return (_face == BlockFace.North) || (_face == BlockFace.East) || (_face == BlockFace.West);
        }
        return false;
    }

    public override void renderFace(BlockValue _blockValue, Vector3 _drawPos, BlockFace _face, Vector3[] _vertices, Color[] _colors, MeshBuilder[] _meshes, bool _bWaterLevelReached)
    {
        // render the bottom default
        if (_face == BlockFace.Bottom)
        {
            base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
            return;
        }

        // side stuff
        Rect uvsOut   = block.GetUvRect(meshIndex, _face, _vertices, _blockValue);
        Rect uvsDmg = WorldAccess.MapDamageToUVRect(_blockValue);

        // sloped side of block
        switch (_blockValue.rotation)
        {
            case 0:
                if (_face == BlockFace.West)
                {
                    // Corners 2 and 3 are raised in the caller's array itself, so anything that
                    // reads _vertices after this call sees the change.
                    _vertices[2] += addHeight; _vertices[3] += addHeight; base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
                }
                else if (_face == BlockFace.North)
                {
                    // Each flanking side is a single triangle built from face corners 0 and 1 plus
                    // corner 2 or 3, each with its own colour; the fourth corner of the face is
                    // left out.
                    _meshes[meshIndex].AddTriangle(_vertices[1], _colors[1], _vertices[2] + addHeight, _colors[2], _vertices[0], _colors[0], uvsOut, uvsDmg);
                }
                else if (_face == BlockFace.South)
                {
                    _meshes[meshIndex].AddTriangle(_vertices[1], _colors[1], _vertices[3] + addHeight, _colors[3], _vertices[0], _colors[0], uvsOut, uvsDmg);
                }
                break;
            case 3:
                if (_face == BlockFace.South)
                {
                    _vertices[2] += addHeight; _vertices[3] += addHeight; base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
                }
                else if (_face == BlockFace.East)
                {
                    _meshes[meshIndex].AddTriangle(_vertices[3] + addHeight, _colors[3], _vertices[0], _colors[0], _vertices[1], _colors[1], uvsOut, uvsDmg);
                }
                else if (_face == BlockFace.West)
                {
                    _meshes[meshIndex].AddTriangle(_vertices[0], _colors[0], _vertices[1], _colors[1], _vertices[2] + addHeight, _colors[2], uvsOut, uvsDmg);
                }
                break;
            case 2:
                if (_face == BlockFace.East)
                {
                    _vertices[2] += addHeight; _vertices[3] += addHeight; base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
                }
                else if (_face == BlockFace.North)
                {
                    _meshes[meshIndex].AddTriangle(_vertices[1], _colors[1], _vertices[3] + addHeight, _colors[3], _vertices[0], _colors[0], uvsOut, uvsDmg);
                }
                else if (_face == BlockFace.South)
                {
                    _meshes[meshIndex].AddTriangle(_vertices[1], _colors[1], _vertices[2] + addHeight, _colors[2], _vertices[0], _colors[0], uvsOut, uvsDmg);
                }
                break;
            case 1:
                if (_face == BlockFace.North)
                {
                    _vertices[2] += addHeight; _vertices[3] += addHeight; base.renderFace(_blockValue, _drawPos, _face, _vertices, _colors, _meshes, _bWaterLevelReached);
                }
                else if (_face == BlockFace.East)
                {
                    _meshes[meshIndex].AddTriangle(_vertices[0], _colors[0], _vertices[1], _colors[1], _vertices[2] + addHeight, _colors[2], uvsOut, uvsDmg);
                }
                else if (_face == BlockFace.West)
                {
                    _meshes[meshIndex].AddTriangle(_vertices[3] + addHeight, _colors[3], _vertices[0], _colors[0], _vertices[1], _colors[1], uvsOut, uvsDmg);
                }
                break;
        }
    }


    public override bool isRenderInnerDecoration()
    {
        // Always true, so renderInnerDecorations adds the slope for every rotation that has a case
        // there.
        return true;
    }

    public override void renderInnerDecorations(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        // Adds the slope as one quad lit with the top light for the rotation, with addHeight
        // applied to the corners on the tall side. Rotations outside 0 to 3 add nothing.
        switch (_blockValue.rotation)
        {
            case 0:
                _meshes[meshIndex].AddQuad(_vertices[7], _vertices[5] + addHeight, _vertices[1] + addHeight, _vertices[3], _blockValue, BlockFace.West, lightTop(_blockValue.rotation, _lightingAround), meshIndex);
                break;
            case 3:
                _meshes[meshIndex].AddQuad(_vertices[7], _vertices[4], _vertices[1] + addHeight, _vertices[2] + addHeight, _blockValue, BlockFace.North, lightTop(_blockValue.rotation, _lightingAround), meshIndex);
                break;
            case 2:
                _meshes[meshIndex].AddQuad(_vertices[2] + addHeight, _vertices[6], _vertices[4], _vertices[0], _blockValue, BlockFace.West, lightTop(_blockValue.rotation, _lightingAround), meshIndex);
                break;
            case 1:
                _meshes[meshIndex].AddQuad(_vertices[0], _vertices[3], _vertices[6] + addHeight, _vertices[5] + addHeight, _blockValue, BlockFace.North, lightTop(_blockValue.rotation, _lightingAround), meshIndex);
                break;
        }
    }

    public override int getFacesDrawnFullBitfield(BlockValue _blockValue)
    {
        // Each of rotations 0 to 3 sets two bits, and bit value 2 is common to all four. Any other
        // rotation reports no faces drawn full.
        switch (_blockValue.rotation)
        {
            case 0: return (16 | 2);
            case 3: return (8 | 2);
            case 2: return (32 | 2);
            case 1: return (4 | 2);
        }
        return 0;
    }

    public override Bounds[] GetBounds(BlockValue _blockValue)
    {
        // Both boxes are rebuilt from scratch before the shifts, so the shared array never
        // accumulates offsets between calls. Box 0 is 0.3 tall and box 1 is 0.7 tall, each scaled
        // by height.
        boundsArr[0] = BoundsUtil.CreateBounds(0, 0, 0, 1.0f, (0.3f * height), 1);
        boundsArr[1] = BoundsUtil.CreateBounds(0, 0, 0, 1.0f, (0.7f * height), 1);
        switch (_blockValue.rotation)
        {
            case 0:
                // Trimming the low side leaves both boxes against the tall side. For rotation 0,
                // box 0 spans x 0 to 0.7 and box 1 spans x 0 to 0.3, giving a stepped profile that
                // rises toward west. Other rotations keep both boxes full width.
                boundsArr[0].max -= new Vector3(0.3f, 0, 0);
                boundsArr[1].max -= new Vector3(0.7f, 0, 0);
                break;
            case 3:
                boundsArr[0].max -= new Vector3(0, 0, 0.3f);
                boundsArr[1].max -= new Vector3(0, 0, 0.7f);
                break;
            case 2:
                // Raising min.x instead pushes the boxes against east: box 0 spans x 0.3 to 1 and
                // box 1 spans x 0.7 to 1.
                boundsArr[0].min += new Vector3(0.3f, 0.0f, 0.0f);
                boundsArr[1].min += new Vector3(0.7f, 0.0f, 0.0f);
                break;
            case 1:
                boundsArr[0].min += new Vector3(0, 0, 0.3f);
                boundsArr[1].min += new Vector3(0, 0, 0.7f);
                break;
        }
        return boundsArr;
    }

    public override void renderFull(BlockValue _blockValue, Vector3 _drawPos, Vector3[] _vertices, LightingAround _lightingAround, MeshBuilder[] _meshes)
    {
        // Builds a fixed wedge, tall along x = 0 like rotation 0, straight from _drawPos; neither
        // _vertices nor the block's rotation is used. Indices 1 and 4 are the tall corners, and 2
        // and 5 form the far floor edge.
        Vector3[] v = new Vector3[6]
        {
      new Vector3( _drawPos.x,        _drawPos.y,             _drawPos.z),
      new Vector3( _drawPos.x,        _drawPos.y + height,    _drawPos.z),
      new Vector3( _drawPos.x + 1.0f, _drawPos.y,             _drawPos.z),

      new Vector3( _drawPos.x,        _drawPos.y,             _drawPos.z + 1.0f),
      new Vector3( _drawPos.x,        _drawPos.y + height,    _drawPos.z + 1.0f),
      new Vector3( _drawPos.x + 1.0f, _drawPos.y,             _drawPos.z + 1.0f)
        };
        // Light is looked up as for rotation 0 to match the fixed geometry.
        byte rotation = 0;

        MeshBuilder md = _meshes[meshIndex];
        Rect damage = WorldAccess.MapDamageToUVRect(_blockValue);
        Color color = lightSouth(rotation, _lightingAround).ToColor();
        // The south and north sides are triangles. Apart from vertices and light, they differ only
        // in the final flip flag.
        md.AddTriangleWithFlip(v[1], color, v[0], color, v[2], color, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.South), damage, false);

        color = lightNorth(rotation, _lightingAround).ToColor();
        md.AddTriangleWithFlip(v[5], color, v[3], color, v[4], color, WorldAccess.MapBlockToUVRect(_blockValue, BlockFace.North), damage, true);

        // The top quad runs from the tall edge (1, 4) down to the far floor edge (2, 5), so it
        // forms the slope. The bottom and west quads close the wedge.
        md.AddQuad(v[1], v[2], v[5], v[4], _blockValue, BlockFace.Top, lightTop(rotation, _lightingAround), meshIndex);
        md.AddQuad(v[2], v[0], v[3], v[5], _blockValue, BlockFace.Bottom, lightBottom(rotation, _lightingAround), meshIndex);
        md.AddQuad(v[0], v[1], v[4], v[3], _blockValue, BlockFace.West, lightWest(rotation, _lightingAround), meshIndex);
    }

    public override byte Rotate(byte _rotation)
    {
        // Cycles 0, 1, 2, 3, 0, and any value of 3 or more returns 0.
        if (_rotation < 3)
        {
            _rotation += 1;
        }
        else
        {
            _rotation = 0;
        }
        return _rotation;
    }

    public override BlockValue RotateY(bool _bLeft, BlockValue _blockValue)
    {
        byte rot = _blockValue.rotation;
        // Only rotations 0 to 3 turn. Left steps down, with 0 wrapping to 3, and right steps up,
        // with 3 wrapping to 0. Any other value is returned unchanged.
        if (rot <= 3)
        {
            if (_bLeft)
            {
                rot = (byte)(rot > 0 ? rot - 1 : 3);
            }
            else
            {
                rot = (byte)(rot < 3 ? rot + 1 : 0);
            }
        }
        _blockValue.rotation = rot;
        return _blockValue;
    }

    public static float GetStepHeightOnSlope(BlockValue _blockValue, BlockFace crossingFace, float _stepHeightSmall, float _stepHeightBig)
    {
        // Returns _stepHeightSmall only when crossingFace is the one face paired with the
        // rotation, and _stepHeightBig for every other face. Rotations outside 0 to 3 give 1
        // whatever the arguments.
        float num = 1f;
        switch (_blockValue.rotation)
        {
            case 3: num = ((crossingFace == BlockFace.East) ? _stepHeightSmall : _stepHeightBig); break;
            case 2: num = ((crossingFace == BlockFace.North) ? _stepHeightSmall : _stepHeightBig); break;
            case 1: num = ((crossingFace == BlockFace.West) ? _stepHeightSmall : _stepHeightBig); break;
            case 0: num = ((crossingFace == BlockFace.South) ? _stepHeightSmall : _stepHeightBig); break;
        }
        return num;
    }

    public override float GetStepHeight(BlockValue _blockValue, BlockFace crossingFace) 
    { 
        // For example, rotation 0 crossed through South gives 0.3, crossed through West gives 1,
        // and rotation 7 always gives 1.
        return GetStepHeightOnSlope(_blockValue, crossingFace, 0.3f, 1);
    }

}
