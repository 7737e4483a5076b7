/*
 * Draws the marker for the block the player is aiming at. The marker is a wireframe of six
 * double-sided quads, fitted either to the union of a shape's bounds or to per-corner
 * displacement, plus a translucent preview mesh of the held block. The constructor builds the
 * GameObject hierarchy once; after that the code only rewrites vertices, moves objects and turns
 * them on or off. Update advances a time-based fade, picks the fitting path, rebuilds the preview
 * only when position, block type or rotation changes, and destroys the preview on any call that
 * does not show it. SetFocusType decides which sides are visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;


public class RenderDisplacedCube
{
    /// <summary>
    /// Radius around the focused block's center. Update compares squared distances with 6.25, and
    /// inside this radius the preview fades out and the wireframe is forced on.
    /// </summary>
    private const float FadeDistance = 2.5f;

    /// <summary>
    /// Holds the same value as the fade target that Update lerps toward.
    /// </summary>
    private const float MaxTransparency = 0.7f;

    private Transform focusBox;

    private Transform wireframe;

    private Transform blockPreview;

    /// <summary>
    /// Preview transparency before distance scaling. It is set to 0 whenever step input on either
    /// axis reaches 0.2.
    /// </summary>
    private float transparency;

    private Transform previewMesh;

    private BlockValue previewBlock;

    private bool showPreview;

    private bool showWireframe;

    private Vector3i previewPosition;

    /// <summary>
    /// Lerp weight for the fade, from 0 to 1. It rises 0.4 per second, so a restarted fade reaches
    /// its target after 2.5 seconds.
    /// </summary>
    private float fadeProgress;

    private RenderCubeType focusType = RenderCubeType.None;

    private MeshFilter[] sideMeshFilters = new MeshFilter[6];

    private GameObject[] sideObjects = new GameObject[6];

    /// <summary>
    /// Unit-cube corners. This index order is shared by sideCornerIndices, boundsCorners and the
    /// displacement offsets.
    /// </summary>
    private Vector3[] cubeCorners = new Vector3[]
    {
        new Vector3(0.0f, 0.0f, 0.0f),
        new Vector3(0.0f, 1f, 0.0f),
        new Vector3(1f, 1f, 0.0f),
        new Vector3(1f, 0.0f, 0.0f),
        new Vector3(0.0f, 0.0f, 1f),
        new Vector3(0.0f, 1f, 1f),
        new Vector3(1f, 1f, 1f),
        new Vector3(1f, 0.0f, 1f)
    };

    /// <summary>
    /// Scratch corners in cubeCorners order, refilled by FitToBounds with the union of all bounds.
    /// </summary>
    private Vector3[] boundsCorners = new Vector3[8];

    /// <summary>
    /// For each side, the four corner indices that form its quad. The row number is the side index
    /// that SetFocusType compares with the focus type's integer value.
    /// </summary>
    private int[,] sideCornerIndices = new int[,]
    {
        {
            0,
            3,
            2,
            1
        },
        {
            7,
            4,
            5,
            6
        },
        {
            4,
            0,
            1,
            5
        },
        {
            3,
            7,
            6,
            2
        },
        {
            6,
            5,
            1,
            2
        },
        {
            4,
            7,
            3,
            0
        }
    };

    /// <summary>
    /// One reusable four-vertex buffer per side, filled by SetSideVertices.
    /// </summary>
    private List<Vector3[]> sideVertices = new List<Vector3[]>();

    /// <summary>
    /// One UV per quad vertex, so the focusbox texture covers each side once.
    /// </summary>
    private Vector2[] sideUVs = new Vector2[]
    {
        new Vector2(0.0f, 0.0f),
        new Vector2(1f, 0.0f),
        new Vector2(1f, 1f),
        new Vector2(0.0f, 1f)
    };

    /// <summary>
    /// Two triangles, then the same two with reversed winding, so each quad is drawn when seen from
    /// inside or outside.
    /// </summary>
    private int[] sideTriangles = new int[]
    {
        0,
        2,
        1,
        3,
        2,
        0,
        0,
        1,
        2,
        3,
        0,
        2
    };

    /// <summary>
    /// Eight per-corner offsets filled by GetDisplacedBlock. They are reused for the wireframe fit
    /// and for the preview mesh.
    /// </summary>
    private Vector3[] displacement = new Vector3[8];

    public RenderDisplacedCube()
    {
        this.focusBox = new GameObject("FocusBox").transform;
        this.wireframe = new GameObject("Wireframe").transform;
        this.wireframe.parent = this.focusBox;
        this.wireframe.localPosition = Vector3.zero;
        // This scale is applied about the wireframe's own origin. The offsets returned by the Fit
        // methods shift the wireframe back to make up for the growth.
        this.wireframe.localScale = new Vector3(1.1f, 1.1f, 1.1f);
        this.blockPreview = new GameObject("BlockPreview").transform;
        this.blockPreview.parent = this.focusBox;
        this.blockPreview.localPosition = Vector3.zero;
        this.sideVertices.Add(new Vector3[4]);
        this.sideVertices.Add(new Vector3[4]);
        this.sideVertices.Add(new Vector3[4]);
        this.sideVertices.Add(new Vector3[4]);
        this.sideVertices.Add(new Vector3[4]);
        this.sideVertices.Add(new Vector3[4]);
        // One material, shared by all six sides.
        Material material = new Material(Shader.Find("Transparent/Diffuse"));
        material.SetTexture("_MainTex", Resources.Load("Textures/focusbox") as Texture2D);
        for (int index = 0; index < 6; ++index)
        {
            this.sideObjects[index] = new GameObject();
            this.sideObjects[index].name = "Side_" + index;
            this.sideObjects[index].transform.parent = this.wireframe;
            this.sideObjects[index].transform.localScale = Vector3.one;
            this.sideMeshFilters[index] = this.sideObjects[index].AddComponent<MeshFilter>();
            MeshRenderer meshRenderer = this.sideObjects[index].AddComponent<MeshRenderer>();
            meshRenderer.material = material;
            this.sideMeshFilters[index].mesh.Clear();
            // Vertices are set before triangles because Unity rejects triangle indices beyond the
            // current vertex count.
            this.SetSideVertices(index, cubeCorners);
            this.sideMeshFilters[index].mesh.uv = this.sideUVs;
            this.sideMeshFilters[index].mesh.triangles = sideTriangles;
            this.sideMeshFilters[index].mesh.RecalculateNormals();
        }
    }

    /// <summary>
    /// Builds one side's quad from the corners picked by sideCornerIndices. When offsets is given,
    /// it adds the offset stored under the same corner index, then pushes the quad to that side's
    /// mesh. Both corners and offsets need eight entries in cubeCorners order.
    /// </summary>
    private void SetSideVertices(int side, Vector3[] corners, Vector3[] offsets = null)
    {
        for (int index = 0; index < 4; ++index)
            this.sideVertices[side][index] = corners[this.sideCornerIndices[side, index]] + (offsets != null ? offsets[this.sideCornerIndices[side, index]] : Vector3.zero);
        this.sideMeshFilters[side].mesh.vertices = (this.sideVertices[side]);
    }

    /// <summary>
    /// Fits the wireframe to the union of all given bounds. Each boundsCorners entry takes min or
    /// max per axis according to its position in cubeCorners, and the first bound seeds the values.
    /// An empty array leaves the previous corners in place and returns zero.
    /// </summary>
    private Vector3 FitToBounds(Bounds[] bounds)
    {
        float a = 0.0f;
        float b = 0.0f;
        float c = 0.0f;
        for (int index = 0; index < bounds.Length; ++index)
        {
            this.boundsCorners[0].x = index == 0 ? bounds[index].min.x : GameUtils.Min(this.boundsCorners[0].x, bounds[index].min.x);
            this.boundsCorners[0].y = index == 0 ? bounds[index].min.y : GameUtils.Min(this.boundsCorners[0].y, bounds[index].min.y);
            this.boundsCorners[0].z = index == 0 ? bounds[index].min.z : GameUtils.Min(this.boundsCorners[0].z, bounds[index].min.z);
            this.boundsCorners[1].x = index == 0 ? bounds[index].min.x : GameUtils.Min(this.boundsCorners[1].x, bounds[index].min.x);
            this.boundsCorners[1].y = index == 0 ? bounds[index].max.y : GameUtils.Max(this.boundsCorners[1].y, bounds[index].max.y);
            this.boundsCorners[1].z = index == 0 ? bounds[index].min.z : GameUtils.Min(this.boundsCorners[1].z, bounds[index].min.z);
            this.boundsCorners[2].x = index == 0 ? bounds[index].max.x : GameUtils.Max(this.boundsCorners[2].x, bounds[index].max.x);
            this.boundsCorners[2].y = index == 0 ? bounds[index].max.y : GameUtils.Max(this.boundsCorners[2].y, bounds[index].max.y);
            this.boundsCorners[2].z = index == 0 ? bounds[index].min.z : GameUtils.Min(this.boundsCorners[2].z, bounds[index].min.z);
            this.boundsCorners[3].x = index == 0 ? bounds[index].max.x : GameUtils.Max(this.boundsCorners[3].x, bounds[index].max.x);
            this.boundsCorners[3].y = index == 0 ? bounds[index].min.y : GameUtils.Min(this.boundsCorners[3].y, bounds[index].min.y);
            this.boundsCorners[3].z = index == 0 ? bounds[index].min.z : GameUtils.Min(this.boundsCorners[3].z, bounds[index].min.z);
            this.boundsCorners[4].x = index == 0 ? bounds[index].min.x : GameUtils.Min(this.boundsCorners[4].x, bounds[index].min.x);
            this.boundsCorners[4].y = index == 0 ? bounds[index].min.y : GameUtils.Min(this.boundsCorners[4].y, bounds[index].min.y);
            this.boundsCorners[4].z = index == 0 ? bounds[index].max.z : GameUtils.Max(this.boundsCorners[4].z, bounds[index].max.z);
            this.boundsCorners[5].x = index == 0 ? bounds[index].min.x : GameUtils.Min(this.boundsCorners[5].x, bounds[index].min.x);
            this.boundsCorners[5].y = index == 0 ? bounds[index].max.y : GameUtils.Max(this.boundsCorners[5].y, bounds[index].max.y);
            this.boundsCorners[5].z = index == 0 ? bounds[index].max.z : GameUtils.Max(this.boundsCorners[5].z, bounds[index].max.z);
            this.boundsCorners[6].x = index == 0 ? bounds[index].max.x : GameUtils.Max(this.boundsCorners[6].x, bounds[index].max.x);
            this.boundsCorners[6].y = index == 0 ? bounds[index].max.y : GameUtils.Max(this.boundsCorners[6].y, bounds[index].max.y);
            this.boundsCorners[6].z = index == 0 ? bounds[index].max.z : GameUtils.Max(this.boundsCorners[6].z, bounds[index].max.z);
            this.boundsCorners[7].x = index == 0 ? bounds[index].max.x : GameUtils.Max(this.boundsCorners[7].x, bounds[index].max.x);
            this.boundsCorners[7].y = index == 0 ? bounds[index].min.y : GameUtils.Min(this.boundsCorners[7].y, bounds[index].min.y);
            this.boundsCorners[7].z = index == 0 ? bounds[index].max.z : GameUtils.Max(this.boundsCorners[7].z, bounds[index].max.z);
            // a, b and c keep the largest extent of any single bound per axis, not the extent of
            // the union.
            a = Mathf.Max(a, bounds[index].max.x - bounds[index].min.x);
            b = Mathf.Max(b, bounds[index].max.y - bounds[index].min.y);
            c = Mathf.Max(c, bounds[index].max.z - bounds[index].min.z);
        }
        for (int index = 0; index < 6; ++index)
            this.SetSideVertices(index, boundsCorners);
        // The 1.1 scale grows a box of size s that starts at the origin to 1.1s, which moves its
        // middle by 0.05s. For a full block with bounds 0..1, the wireframe spans -0.05..1.05
        // after this shift.
        return new Vector3(-0.05f * a, -0.05f * b, -0.05f * c);
    }

    /// <summary>
    /// Uses the unit cube, moved corner by corner by offsets. The shift is a fixed -0.03 per axis,
    /// whatever the offsets are.
    /// </summary>
    private Vector3 FitToDisplacement(Vector3[] offsets)
    {
        for (int index = 0; index < 6; ++index)
            this.SetSideVertices(index, cubeCorners, offsets);
        return new Vector3(-0.03f, -0.03f, -0.03f);
    }

    /// <summary>
    /// Does nothing when the type is unchanged. FullBlockBothSides shows every side. Any other type
    /// hides them all, and if its integer value is below 6, only the side with that index is turned
    /// back on.
    /// </summary>
    public void SetFocusType(RenderCubeType _focusType)
    {
        if (_focusType == this.focusType)
            return;
        this.focusType = _focusType;
        foreach (GameObject cube in this.sideObjects)
            cube.SetActive(_focusType == RenderCubeType.FullBlockBothSides);
        if ((int)_focusType >= 6)
            return;
        this.sideObjects[(int)_focusType].SetActive(true);
    }

    public void Update(bool _bMeshSelected, World _world, Vector3i _focusPosition, Entity2 _player, bool _bAlternativeBlockPos)
    {
        // Both flags start false on each call. A call where the aiming test fails therefore hides
        // the wireframe and drops the preview at the end.
        this.showPreview = false;
        this.showWireframe = false;
        // An item that cannot be held gives None, which skips all fitting and preview work.
        RenderCubeType renderCubeType = _player.inventory.holdingItem.CanHold() ? _player.inventory.holdingItem.GetFocusType(_player.inventory.holdingItemData) : RenderCubeType.None;
        if (_bMeshSelected && renderCubeType != RenderCubeType.None && _bMeshSelected)
        {
            Vector3 _offset = Vector3.zero;
            BlockValue block = _world.GetBlock(_focusPosition);
            // Air and complex-mesh blocks follow the displacement from GetDisplacedBlock. Other
            // blocks are fitted to their shape's bounds.
            if (block.Equals(BlockValue.Air) || Block.Blocks[block.type].Shape.isComplexMesh)
            {
                _world.GetDisplacedBlock(_focusPosition, this.displacement);
                _offset = this.FitToDisplacement(this.displacement);
            }
            else
            {
                Bounds[] bounds = Block.Blocks[block.type].Shape.GetBounds(block);
                _offset = this.FitToBounds(bounds);
            }
            
            // Squared distance from the player to the block's center, later compared with
            // FadeDistance squared.
            float num = (_player.GetPosition() - (_focusPosition.ToVector3() + new Vector3(0.5f, 0.5f, 0.5f))).sqrMagnitude;
            if (!_bAlternativeBlockPos)

            {
                if (ItemClass.list[_player.inventory.holdingItemItemValue.type].IsBlock())
                {
                    // The preview must be rebuilt when none exists, the focus has moved, or the
                    // held block's type or rotation differs. The non-short-circuit | evaluates
                    // every operand, so ChangeRotation runs on each call even when no mesh exists.
                    bool flag = false | this.previewMesh == null | !this.previewPosition.Equals(_focusPosition) | (this.previewBlock.type != _player.inventory.holdingItemItemValue.ToBlockValue().type) | (this.previewBlock.rotation != ((ItemBlock)_player.inventory.holdingItem).ChangeRotation(_player.inventory.holdingItemData, this.previewBlock).rotation);
                    if (flag && (bool)this.previewMesh)
                    {
                        UnityEngine.Object.Destroy(this.previewMesh.gameObject);
                        this.previewMesh = null;
                    }
                    this.showPreview = true;
                    // showPreview was set just above, so only flag decides this branch.
                    if (flag && this.showPreview)
                    {
                        _world.GetDisplacedBlock(_focusPosition, this.displacement);
                        this.previewBlock = _player.inventory.holdingItemItemValue.ToBlockValue();
                        // The stored block is passed through OnBlockPlaced as if placed on a top
                        // face, then the held item's rotation is applied. This gives the same
                        // value that the rotation check above compares against.
                        this.previewBlock = Block.Blocks[_player.inventory.holdingItemItemValue.ToBlockValue().type].RenderInfo.OnBlockPlaced(this.previewBlock, _player.GetPosition(), _focusPosition.ToVector3(), BlockFace.Top);
                        this.previewBlock = ((ItemBlock)_player.inventory.holdingItem).ChangeRotation(_player.inventory.holdingItemData, this.previewBlock);
                        this.previewMesh = ItemBlock.CreateMesh(null, _world, this.previewBlock, this.displacement, _focusPosition.ToVector3(), this.blockPreview);
                        this.previewMesh.GetComponent<Renderer>().material.shader = Shader.Find("BlockDefender/VertexLit TransparentSemi Surface Combined");
                        // A rebuild keeps the current transparency while step input on both axes
                        // stays under 0.2; otherwise the fade restarts from zero.
                        this.transparency = Mathf.Abs(_player.BlockStepsInputY) < 0.2f && Mathf.Abs(_player.BlockStepsInputX) < 0.2f ? this.transparency : 0.0f;
                        this.fadeProgress = 0.0f;
                        this.previewPosition = _focusPosition;
                    }
                    if (Mathf.Abs(_player.BlockStepsInputY) < 0.2f && Mathf.Abs(_player.BlockStepsInputX) < 0.2f)
                    {
                        // Each idle call moves transparency toward 0.7 by fadeProgress. The first
                        // call after a reset has weight 0 and changes nothing. Once fadeProgress
                        // reaches 1, after 2.5 seconds, the value lands exactly on 0.7.
                        this.transparency = Mathf.Lerp(this.transparency, 0.7f, this.fadeProgress);
                        this.fadeProgress += Time.deltaTime * 0.4f;
                        this.fadeProgress = Mathf.Clamp(this.fadeProgress, 0.0f, 1f);
                    }
                    else
                    {
                        this.transparency = 0.0f;
                        this.fadeProgress = 0.0f;
                    }
                    if ((bool)this.previewMesh)
                    {
                        // This tests the held block at the focus position. A false result tints the
                        // preview red.
                        bool overlapping = Block.Blocks[this.previewBlock.type].CanPlaceBlockAt(_world, _focusPosition, this.previewBlock);
                        float _v = this.transparency;
                        // Within 2.5 units, the value is scaled by squared distance over 6.25. At
                        // 1.25 units, num is 1.5625 and the factor is 0.25, so the preview fades
                        // quadratically as the player gets closer.
                        if (num < FadeDistance * FadeDistance)
                            _v *= Mathf.Lerp(0.0f, 1f, num / (FadeDistance * FadeDistance));
                        this.previewMesh.GetComponent<Renderer>().material.SetFloat("_Transparency", _v);
                        this.previewMesh.GetComponent<Renderer>().material.SetFloat("_OverwriteRed", overlapping ? 0.0f : 1f);
                        // Centers the preview on the block, half a unit in from its corner.
                        this.previewMesh.position = _focusPosition.ToVector3() + Vector3.one / 2f;
                    }
                }
            }
            // The focus type and wireframe placement are applied whenever the aiming test passes,
            // even when no block preview is shown.
            this.SetFocusType(renderCubeType);
            this.wireframe.position = _focusPosition.ToVector3() + _offset;
            // The wireframe is hidden behind a preview. It stays visible with the alternative
            // position, or when the player is within FadeDistance of the block's center, where the
            // preview itself is fading out.
            this.showWireframe = !this.showPreview || _bAlternativeBlockPos;
            if (!this.showWireframe && num < FadeDistance * FadeDistance)
                this.showWireframe = true;
        }
        this.wireframe.gameObject.SetActive(this.showWireframe);
        // A preview survives only calls that set showPreview. Otherwise its GameObject is
        // destroyed and the reference cleared, so the next preview is built fresh.
        if (this.showPreview || !(bool)this.previewMesh)
            return;
        UnityEngine.Object.Destroy(this.previewMesh.gameObject);
        this.previewMesh = null;
    }
}
