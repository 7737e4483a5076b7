/*
 * Holds the behaviour shared by every block type and the static registry that maps a block id to
 * its Block instance, with parallel LightOpacities and LightValues arrays under the same index.
 * InitBlocks must run first: it allocates the arrays and fills every slot with BlockAir. Each
 * block's Init then writes itself into its slot, and InitAllSiblings resolves sibling references
 * in a separate pass. Movement, step and bounds queries delegate to Shape, while textures resolve
 * from BlockValue.Meta through per-instance TextureInstance slots into AtlasRegistry UV mappings.
 * Damage, drops and pickup act on the world through WorldAccess and its game manager.
 */
using System;
using UnityEngine;

/// <summary>
/// One instance serves every placed block of its type, so per-placement data (Type, Meta, Damage,
/// multi-block offsets) comes in through the BlockValue parameters and never lives in fields.
/// </summary>
public class Block {
    /// <summary>
    /// The IsVisible, IsSolid, IsTransparent and IsOpaque properties below test bits 1, 2, 4 and 8
    /// of Flags using literal values rather than these names.
    /// </summary>
    public const int FlagBit1 = 1;
    public const int FlagBit2 = 2;
    public const int FlagBit4 = 4;
    public const int FlagBit8 = 8;
    public const int FlagBit16 = 16;
    public const int FlagBit32 = 32;
    /// <summary>
    /// Cast to BlockFace to mean "no particular side" when a face query has no side bits to check.
    /// </summary>
    public const int NoFace = 255;
    public const int LowNibbleMask = 15;
    public const int StateNone = 0;
    public const int StateBit1 = 1;
    public const int StateBit2 = 2;
    public const int StateBit4 = 4;
    public const int StateBit8 = 8;
    public static byte ReservedByte;
    /// <summary>
    /// Registry indexed by block id; InitBlocks sizes it to BlockCount, Init fills slots, and
    /// ClearBlocks sets it back to null.
    /// </summary>
    public static Block[] Blocks;
    /// <summary>
    /// LightOpacities and LightValues share the block-id index with Blocks and are allocated and
    /// cleared alongside it.
    /// </summary>
    public static int[] LightOpacities;
    public static byte[] LightValues;
    public int BlockId;
    public DynamicProperties Properties;
    public BlockShape Shape;
    public int Flags;
    public bool IsActive;
    public BlockValue SiblingBlockValue;
    public BlockTags Tags;
    public BlockPlacement RenderInfo;
    public float Resistance;
    public bool CanPickup;
    public string PickupItemName;
    /// <summary>
    /// Used only by IsBlockedOnFace for solid blocks: 0 asks Shape per face, 1 blocks every face,
    /// and any other value blocks none.
    /// </summary>
    public byte MovementMode;
    private bool isRotated;
    /// <summary>
    /// Supplies light opacity, hardness, friction, solidity, flammability and the names used for
    /// particles and drops.
    /// </summary>
    public Block2 Material;
    public float DefaultStepHeight;
    /// <summary>
    /// Sixteen slots indexed by BlockValue.Meta in GetTextureId; a slot stays null until
    /// SetTextureId2 or SetTextureIdForSide creates it.
    /// </summary>
    private TextureInstance[] textureInstances = new TextureInstance[16];
    /// <summary>
    /// Same 16-slot indexing as textureInstances; GetParticleColor falls back to these colours when
    /// no atlas entry is found.
    /// </summary>
    private Color[] instanceColors = new Color[16];

    /// <summary>
    /// One drop-table entry: SpawnDrops draws a count from MinCount to MaxCount inclusive and keeps
    /// the stack with chance Probability; the name "*" means the block's own item.
    /// </summary>
    protected struct ItemDrop {
        public string ItemName;

        public int MinCount;

        public int MaxCount;

        public float Probability;

        public ItemDrop(string _name, int _minCount, int _maxCount, float _prob) {
            ItemName = _name;
            MinCount = _minCount;
            MaxCount = _maxCount;
            Probability = _prob;
        }
    }

    /// <summary>
    /// A key exists only after AddDropItem has run for that event, which is what HasDrops and
    /// SpawnDrops test for.
    /// </summary>
    protected System.Collections.Generic.Dictionary<EnumDropEvent, System.Collections.Generic.List<Block.ItemDrop>> itemsToDrop = new System.Collections.Generic.Dictionary<EnumDropEvent, System.Collections.Generic.List<Block.ItemDrop>>();
    /// <summary>
    /// Eight name slots, one per texture instance; writers and GetTextureName mask the index with
    /// &amp;7, so metadata 9 lands in slot 1.
    /// </summary>
    private string[] blockNames = new string[8];
    /// <summary>
    /// Scratch list reused by every SpawnDrops call on this instance; it is cleared at the start of
    /// each call.
    /// </summary>
    private System.Collections.Generic.List<ItemStack> dropStacks = new System.Collections.Generic.List<ItemStack>();

    /// <summary>
    /// Init reads Shape, Material and Properties, so any replacements of these defaults must be
    /// assigned before Init runs.
    /// </summary>
    public Block() {
        Shape = new BlockShapeCube();
        Shape.Init(this);
        Properties = new DynamicProperties();
        Material = Block2.Air;
    }

    public bool IsSolid {
        get {
            return (Flags & 2) != 0;
        }
    }

    public bool IsVisible {
        get {
            return (Flags & 1) != 0;
        }
    }

    public bool IsTransparent {
        get {
            return (Flags & 4) != 0;
        }
    }

    public bool IsOpaque {
        get {
            return (Flags & 8) != 0;
        }
    }

    /// <summary>
    /// Requires InitBlocks to have allocated the arrays and BlockId to be within 0..BlockCount-1.
    /// It replaces whatever occupies the slot and warns only when that occupant is not a BlockAir
    /// filler.
    /// </summary>
    public virtual void Init () {
        if (Blocks[BlockId] != null && !(Blocks[BlockId] is BlockAir)) {
            Debug.LogWarning("Block " + Blocks[BlockId].blockNames[0] + " is overridden");
        }
        DefaultStepHeight = 0.6f;
        Blocks[BlockId] = this;
        // Takes the larger of the two opacities, e.g. material 3 and shape 15 give 15.
        LightOpacities[BlockId] = Math.Max(Material.LightOpacity, ((int)(Shape.LightOpacity)));
        // TryParse leaves CanPickup false when the value is missing text or not "true"/"false".
        Boolean.TryParse((String)(Properties.Values["CanPickup"]), out CanPickup);
        // The item name is read only for pickable blocks; when it stays null, OnPickedUp gives the
        // block's own item.
        if (CanPickup && Properties.Params1.ContainsKey("CanPickup")) {
            PickupItemName = Properties.Params1["CanPickup"];
        }
    }

    public static int MaxBlocks = 4096;
    /// <summary>
    /// Sets the length of the registry arrays allocated by InitBlocks, so every valid BlockId must
    /// be below it.
    /// </summary>
    public static int BlockCount = 4500;
    public static bool DebugMode = false;
    public static float DefaultDensity = 62.88f;
    public static int MaxDropCount = 5;
    public static float RenderDistance = (0.5f*60f);
    public static float LodDistance = (0.25f*60f);

    /// <summary>
    /// Resolves the optional "SiblingBlock" property through ItemClass into a BlockValue, throwing
    /// when the name resolves to air. Without the property the sibling is air. It runs apart from
    /// Init, through InitAllSiblings.
    /// </summary>
    public virtual void InitSiblingBlock () {
        if (Properties.Values.ContainsKey("SiblingBlock")) {
            SiblingBlockValue = ItemClass.GetItem((String)(Properties.Values["SiblingBlock"])).ToBlockValue();
            if (SiblingBlockValue.Equals(BlockValue.Air)) {
                throw new Exception(("Block with name \'" + ((String)(Properties.Values["SiblingBlock"]))) + "\' not found!");
            }
        } else {
            SiblingBlockValue = BlockValue.Air;
        }
    }

    /// <summary>
    /// The arrays are freshly allocated, so every slot starts null and receives a BlockAir filler
    /// with its own id and zero light. Any earlier registrations are discarded, which is why this
    /// must precede all Init calls.
    /// </summary>
    public static void InitBlocks () {
        Blocks = new Block[BlockCount];
        LightOpacities = new int[BlockCount];
        LightValues = new byte[BlockCount];
        for (int i = 0; i < BlockCount; i++) {
            if (Blocks[i] == null) {
                Blocks[i] = new BlockAir();
                Blocks[i].BlockId = i;
                LightOpacities[i] = 0;
                LightValues[i] = 0;
            }
        }
    }

    /// <summary>
    /// Visits every slot, air fillers included; an exception from any block's InitSiblingBlock ends
    /// the loop early.
    /// </summary>
    public static void InitAllSiblings () {
        for (int i = 0; i < BlockCount; i++) {
            Blocks[i].InitSiblingBlock();
        }
    }

    /// <summary>
    /// After this call, static lookups such as FindBlock, IsSupportedBelow and Init index a null
    /// array until InitBlocks runs again.
    /// </summary>
    public static void ClearBlocks () {
        Blocks = null;
        LightOpacities = null;
        LightValues = null;
    }

    public virtual BlockFace GetDefaultFace () {
        return BlockFace.North;
    }

    /// <summary>
    /// Maps a 0..1 fraction onto the 0..15 light scale with truncation, e.g. 0.5 gives 7.5, stored
    /// as 7. Returns this for chaining.
    /// </summary>
    public virtual Block SetLightValue (float _lightValueInPercent) {
        LightValues[BlockId] = (byte)(15f * _lightValueInPercent);
        return this;
    }

    /// <summary>
    /// Non-solid blocks never block; otherwise MovementMode decides between asking Shape for this
    /// face and a fixed answer.
    /// </summary>
    public virtual bool IsBlockedOnFace (BlockValue _blockDef, BlockFace _face) {
        if (!IsSolid) {
            return false;
        }
        if (MovementMode == 0) {
            return Shape.IsMovementBlocked(_blockDef, _face);
        }
        return MovementMode == 1;
    }

    /// <summary>
    /// Clears bits 0 and 1 so only the side bits 2..5 remain. With no side bits left it asks once
    /// with NoFace; otherwise it returns true only if every requested side is blocked, e.g. bits 2
    /// and 4 need faces 2 and 4 both blocked.
    /// </summary>
    public bool IsBlockedOnFace (BlockValue _blockDef, BlockFaceFlag _sides) {
        _sides = (BlockFaceFlag)((int)_sides & ~3);
        if (_sides == 0) {
            return IsBlockedOnFace(_blockDef, (BlockFace)NoFace);
        }
        for (int i = 2; i <= 5; i++) {
            BlockFaceFlag sideFlag = (BlockFaceFlag)(1 << i);
            if ((sideFlag & _sides) != 0 && !IsBlockedOnFace(_blockDef, (BlockFace)i)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Same all-sides rule, with the sides taken from where the entity stands relative to the
    /// block. Bits 0 and 1 are not cleared here, so a result with only those bits set skips the
    /// loop and returns true.
    /// </summary>
    public bool IsBlockedFromPosition (Vector3i _blockPos, BlockValue _blockDef, Vector3 _entityPos) {
        BlockFaceFlag sides = BlockFaceFlags.FrontSidesFromPosition(_blockPos, _entityPos);
        if (sides == 0) {
            return IsBlockedOnFace(_blockDef, (BlockFace)NoFace);
        }
        for (int i = 2; i <= 5; i++) {
            BlockFaceFlag sideFlag = (BlockFaceFlag)(1 << i);
            if ((sideFlag & sides) != 0 && !IsBlockedOnFace(_blockDef, (BlockFace)i)) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The any-side counterpart of IsBlockedFromPosition: true as soon as one facing side blocks. A
    /// result with only bits 0 or 1 set skips the loop and returns false.
    /// </summary>
    public bool IsAnyFaceBlocked (Vector3i _blockPos, BlockValue _blockDef, Vector3 _entityPos) {
        BlockFaceFlag sides = BlockFaceFlags.FrontSidesFromPosition(_blockPos, _entityPos);
        if (sides == 0) {
            return IsBlockedOnFace(_blockDef, (BlockFace)NoFace);
        }
        for (int i = 2; i <= 5; i++) {
            BlockFaceFlag sideFlag = (BlockFaceFlag)(1 << i);
            if ((sideFlag & sides) != 0 && IsBlockedOnFace(_blockDef, (BlockFace)i)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This and the next two virtual methods pass straight through to Shape, so subclasses can
    /// override movement geometry without changing the shape.
    /// </summary>
    public virtual BlockFaceFlag GetJumpFaces (BlockValue blockDef, float stepHeight) {
        return Shape.JumpFaces(blockDef, stepHeight);
    }

    public virtual Vector3 GetStepMoveOffset (BlockValue blockDef, BlockFace stepFace, BlockFace otherFace, float stepHeight) {
        return Shape.StepMoveOffsetFromCenter(blockDef, stepFace, otherFace, stepHeight);
    }

    public virtual float GetStepHeightOnFace (BlockValue blockDef, BlockFace stepFace) {
        return Shape.GetStepHeight(blockDef, stepFace);
    }

    /// <summary>
    /// Uses -1 as a "no face seen yet" marker and takes the minimum step height over the selected
    /// sides 2..5, e.g. faces at 0.5 and 1.0 give 0.5. With no side selected the marker is clamped
    /// to 0.
    /// </summary>
    public float GetMinStepHeight (BlockValue blockDef, BlockFaceFlag stepSides) {
        float num = -1f;
        for (int j = 2; j <= 5; j++) {
            BlockFaceFlag blockFaceFlag = (BlockFaceFlag)(1 << j);
            if ((blockFaceFlag & stepSides) != 0) {
                if (num < 0f) {
                    num = GetStepHeightOnFace(blockDef, (BlockFace)(j));
                }
                else {
                    num = Math.Min(num, GetStepHeightOnFace(blockDef, (BlockFace)(j)));
                }
            }
        }
        return Math.Max(num, 0f);
    }

    /// <summary>
    /// Same walk as GetMinStepHeight but keeps the maximum, so faces at 0.5 and 1.0 give 1.0; with
    /// no side selected the result is 0.
    /// </summary>
    public float GetMaxStepHeight (BlockValue blockDef, BlockFaceFlag stepSides) {
        float num = -1f;
        for (int j = 2; j <= 5; j++) {
            BlockFaceFlag blockFaceFlag = (BlockFaceFlag)(1 << j);
            if ((blockFaceFlag & stepSides) != 0) {
                if (num < 0f) {
                    num = GetStepHeightOnFace(blockDef, (BlockFace)(j));
                }
                else {
                    num = Math.Max(num, GetStepHeightOnFace(blockDef, (BlockFace)(j)));
                }
            }
        }
        return Math.Max(num, 0f);
    }

    /// <summary>
    /// These overloads derive the sides facing the entity from its position and then apply the
    /// flag-based versions.
    /// </summary>
    public float GetMinStepHeight (Vector3i blockPos, BlockValue blockDef, Vector3 entityPos) {
        BlockFaceFlag stepSides = BlockFaceFlags.FrontSidesFromPosition(blockPos, entityPos);
        return GetMinStepHeight(blockDef, stepSides);
    }

    public float GetMaxStepHeight (Vector3i blockPos, BlockValue blockDef, Vector3 entityPos) {
        BlockFaceFlag stepSides = BlockFaceFlags.FrontSidesFromPosition(blockPos, entityPos);
        return GetMaxStepHeight(blockDef, stepSides);
    }

    public virtual float GetMaterialHardness () {
        return Material.Hardness;
    }

    /// <summary>
    /// Returns this so it can be chained with the other setters.
    /// </summary>
    public Block SetRotated (bool _b) {
        isRotated = _b;
        return this;
    }

    public bool IsRotated () {
        return isRotated;
    }

    /// <summary>
    /// Only the first vertex is used to place the texture; a null array uses the origin.
    /// </summary>
    public virtual Rect GetUvRect (int _meshIndex, BlockFace _side, Vector3[] _vertices, BlockValue _blockValue) {
        return GetUvRect(_meshIndex, _side, (_vertices == null) ? Vector3.zero : _vertices[0], _blockValue);
    }

    public Rect GetUvSideTextureInfo(int _meshIndex, BlockFace _side, Vector3[] _vertices, BlockValue _blockValue)
    {
        return GetUvRect(_meshIndex, _side, _vertices, _blockValue);
    }

    /// <summary>
    /// An empty rect is returned when the Meta slot has no texture (-1). blockW and blockH give how
    /// many blocks one atlas texture spans, and uv is the size of one tile. A 1x1 texture returns
    /// uv unchanged, while larger ones move by whole tile widths and heights.
    /// </summary>
    public virtual Rect GetUvRect (int _meshIndex, BlockFace _side, Vector3 _vertex, BlockValue _blockValue) {
        int textureId = GetTextureId(_blockValue, _side);
        if (textureId == -1) {
            return UVRectWidthHeight.Empty.uv;
        }
        UVRectWidthHeight uvrectWidthHeight = AtlasRegistry.Meshes[_meshIndex].vt.uvMapping[textureId];
        if (uvrectWidthHeight.blockW == 1 && uvrectWidthHeight.blockH == 1) {
            return uvrectWidthHeight.uv;
        }
        // Multi-block values pick the tile from their stored X/Y offsets, taken modulo the span,
        // with the same formula for every listed face. A side not listed falls through to the
        // vertex-based path below.
        if (_blockValue.IsMultiBlock) {
            switch (_side) {
            case BlockFace.North:
                // E.g. blockW 3 and MultiBlockX 4 choose column 1, so x becomes uv.x + 1 *
                // uv.width.
                return new Rect(uvrectWidthHeight.uv.x + (float)(_blockValue.MultiBlockX % uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)(_blockValue.MultiBlockY % uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

            case BlockFace.South:
                return new Rect(uvrectWidthHeight.uv.x + (float)(_blockValue.MultiBlockX % uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)(_blockValue.MultiBlockY % uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

            case BlockFace.West:
                return new Rect(uvrectWidthHeight.uv.x + (float)(_blockValue.MultiBlockX % uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)(_blockValue.MultiBlockY % uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

            case BlockFace.East:
                return new Rect(uvrectWidthHeight.uv.x + (float)(_blockValue.MultiBlockX % uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)(_blockValue.MultiBlockY % uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

            case BlockFace.Top:
                return new Rect(uvrectWidthHeight.uv.x + (float)(_blockValue.MultiBlockX % uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)(_blockValue.MultiBlockY % uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

            case BlockFace.Bottom:
                return new Rect(uvrectWidthHeight.uv.x + (float)(_blockValue.MultiBlockX % uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)(_blockValue.MultiBlockY % uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

            }
        }
        // Otherwise the vertex's world coordinates choose the tile: x or z across and y up for the
        // sides, and x and z for Top and Bottom.
        float fx = _vertex.x;
        float fy = _vertex.y;
        float fz = _vertex.z;
        switch (_side) {
        case BlockFace.North:
            // North, West and Bottom count columns from blockW-1 downward, mirroring the tiling;
            // with blockW 4 and a Mod result of 1, North uses column 2 while South uses column 1.
            return new Rect(uvrectWidthHeight.uv.x + uvrectWidthHeight.uv.width * (float)(uvrectWidthHeight.blockW - 1) - (float)GameUtils.Mod(fx, uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)GameUtils.Mod(fy, uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

        case BlockFace.South:
            return new Rect(uvrectWidthHeight.uv.x + (float)GameUtils.Mod(fx, uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)GameUtils.Mod(fy, uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

        case BlockFace.West:
            return new Rect(uvrectWidthHeight.uv.x + uvrectWidthHeight.uv.width * (float)(uvrectWidthHeight.blockW - 1) - (float)GameUtils.Mod(fz, uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)GameUtils.Mod(fy, uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

        case BlockFace.East:
            return new Rect(uvrectWidthHeight.uv.x + (float)GameUtils.Mod(fz, uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)GameUtils.Mod(fy, uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

        case BlockFace.Top:
            return new Rect(uvrectWidthHeight.uv.x + (float)GameUtils.Mod(fx, uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)GameUtils.Mod(fz, uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

        case BlockFace.Bottom:
            return new Rect(uvrectWidthHeight.uv.x + uvrectWidthHeight.uv.width * (float)(uvrectWidthHeight.blockW - 1) - (float)GameUtils.Mod(fx, uvrectWidthHeight.blockW) * uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.y + (float)GameUtils.Mod(fz, uvrectWidthHeight.blockH) * uvrectWidthHeight.uv.height, uvrectWidthHeight.uv.width, uvrectWidthHeight.uv.height);

        }
        // Reached only for a side value outside the six handled faces.
        return new Rect(0f, 0f, 0f, 0f);
    }

    protected static string PropCanPickup = "CanPickup";
    protected static string PropSiblingBlock = "SiblingBlock";
    /// <summary>
    /// Static scratch list shared by every block instance; GetIntersectingBounds clears it at the
    /// start of each call.
    /// </summary>
    protected static System.Collections.Generic.List<Bounds> staticList_IntersectRayWithBlockList = new System.Collections.Generic.List<Bounds>();

    /// <summary>
    /// Collects this block's world-space boxes into the scratch list and appends to the caller's
    /// list only those that intersect _aabb. The caller's list is not cleared, so results
    /// accumulate across calls.
    /// </summary>
    public virtual void GetIntersectingBounds (BlockValue _blockValue, int _x, int _y, int _z, float _distortedAddY, Bounds _aabb, System.Collections.Generic.List<Bounds> _aabbList) {
        staticList_IntersectRayWithBlockList.Clear();
        GetBoundsWithOffset(_blockValue, _x, _y, _z, _distortedAddY, staticList_IntersectRayWithBlockList);
        for (int i = 0; i < staticList_IntersectRayWithBlockList.Count; i++) {
            Bounds bounds = staticList_IntersectRayWithBlockList[i];
            if (_aabb.Intersects(bounds)) {
                _aabbList.Add(bounds);
            }
        }
    }

    /// <summary>
    /// Shape bounds are block-local and Bounds is a struct, so shifting the copy leaves Shape's
    /// array untouched. Only max is raised by _distortedAddY: the bottom stays put while the top
    /// moves, e.g. +0.2 makes the box 0.2 taller.
    /// </summary>
    public virtual void GetBoundsWithOffset (BlockValue _blockValue, int _x, int _y, int _z, float _distortedAddY, System.Collections.Generic.List<Bounds> _result) {
        Vector3 vector = new Vector3(0f, _distortedAddY, 0f);
        Bounds[] bounds = Shape.GetBounds(_blockValue);
        for (int i = 0; i < bounds.Length; i++) {
            Bounds item = bounds[i];
            item.center += new Vector3(_x, _y, _z);
            item.max += vector;
            _result.Add(item);
        }
    }

    /// <summary>
    /// Ignores _blockPos and returns the block-local shape bounds.
    /// </summary>
    public virtual System.Collections.Generic.IList<Bounds> GetBoundsAt (BlockValue _blockValue, Vector3 _blockPos) {
        return Shape.GetBounds(_blockValue);
    }

    public virtual void OnBlockAdded (WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue) {
    }

    public virtual void OnBlockRemoved (WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue) {
    }

    // The random tick around the players (clients too) runs the loaded-block hook.
    public virtual void UpdateTickRandom (WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue) {
        OnBlockLoaded(_world, _x, _y, _z, _blockValue);
    }

    public virtual void OnBlockLoaded (WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue) {
    }

    public virtual void OnNeighborBlockChanged (World world, Vector3i _myBlockPos, BlockValue _newNeighborBlockValue, BlockValue _oldNeighborBlockValue, Vector3i _blockPosThatChanged) {
    }

    /// <summary>
    /// Reads the block directly below. It returns true when that block has type 0 or a material
    /// flagged IsNotSolid, and false when a solid material is below; ApplyGravity uses true as a
    /// condition for falling.
    /// </summary>
    public static bool IsSupportedBelow (WorldAccess _world, int _x, int _y, int _z) {
        int blockid = _world.GetBlock(_x, _y-1, _z).Type;
        if (blockid == 0) {
            return true;
        }
        Block2 blockMaterial = Blocks[blockid].Material;
        if (blockMaterial.IsNotSolid) {
            return true;
        }
        return false;
    }

    public virtual int GetTickRate () {
        return 10;
    }

    public virtual void OnChunkBlockAdded (WorldAccess world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue) {
    }

    public virtual void OnChunkBlockRemoved (WorldAccess world, Chunk _chunk, int _x, int _y, int _z, BlockValue _blockValue) {
    }

    public virtual void OnBlockValueChanged (WorldAccess world, int _x, int _y, int _z, BlockValue _oldBlockValue, BlockValue _newBlockValue) {
    }

    /// <summary>
    /// Zero or negative damage changes nothing and returns the stored value. Otherwise the damage
    /// is added, and reaching GameConstants.MaxBlockDamage destroys the block.
    /// </summary>
    public virtual int DamageBlock (WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, float _damagePoints, int _entityId) {
        if (_damagePoints <= 0f) {
            return _blockValue.Damage;
        }
        float num = _blockValue.Damage;
        num += _damagePoints;
        if (num >= GameConstants.MaxBlockDamage) {
            // OnBlockDestroyed runs while the block is still in place; the block is then replaced
            // with air, so the light used for particles is read after removal.
            OnBlockDestroyed(_world, _blockPos, _blockValue, _entityId);
            _world.SetBlockRPC(_blockPos, BlockValue.Air);
            float lightValue = _world.GetLightBrightness(_blockPos);
            SpawnDestroyParticles(_world.GetGameManager(), _blockValue, _blockPos, lightValue, GetParticleColor(_blockValue, BlockFace.Top), _entityId);
            if (!_world.IsEditor()) {
                // Drops go through the registry entry for the value's type, using the Destroy
                // event and a random spread of (1,0,1). A lifetime of 0 selects the item's
                // default, and the block's own item is dropped when no Destroy table exists.
                // Editor worlds get no drops.
                Blocks[_blockValue.Type].SpawnDrops(_world, _blockValue, EnumDropEvent.Destroy, 1f, World.blockToTransformPos(_blockPos), new Vector3(1f, 0f, 1f), 0f, _entityId, true);
            }
            return GameConstants.MaxBlockDamage;
        }
        // The float total is truncated to a byte, e.g. 100 + 30.7 stores 130.
        _blockValue.Damage = ((byte)(num));
        _world.SetBlockRPC(_blockPos, _blockValue);
        return _blockValue.Damage;
    }

    /// <summary>
    /// Creates the event's list on first use; repeated entries are appended and each is rolled
    /// separately in SpawnDrops.
    /// </summary>
    public void AddDropItem (EnumDropEvent _eEvent, string _name, int _minCount, int _maxCount, float _prob) {
        System.Collections.Generic.List<Block.ItemDrop> lst = (itemsToDrop.ContainsKey(_eEvent)) ? itemsToDrop[_eEvent] : null;
        if (object.Equals(lst, null)) {
            lst = new System.Collections.Generic.List<Block.ItemDrop>();
            itemsToDrop[_eEvent] = lst;
        }
        ItemDrop tuple = new ItemDrop(_name, _minCount, _maxCount, _prob);
        lst.Add(tuple);
    }

    /// <summary>
    /// True once any entry was added for the event, whatever its probabilities.
    /// </summary>
    public bool HasDrops (EnumDropEvent _eEvent) {
        return itemsToDrop.ContainsKey(_eEvent);
    }

    /// <summary>
    /// First builds stacks into dropStacks, then spawns them. Without a table for the event, one of
    /// the block's own item is used, but only when _bGetSameItemIfNoneFound is set. With a table,
    /// each entry rolls its own count and chance.
    /// </summary>
    public void SpawnDrops (WorldAccess _world, BlockValue _blockValue, EnumDropEvent _eEvent, float _overallProb, Vector3 _dropPos, Vector3 _randomPosAdd, float _lifetime, int _entityId, bool _bGetSameItemIfNoneFound) {
        dropStacks.Clear();
        System.Collections.Generic.List<Block.ItemDrop> res;
        if (!itemsToDrop.TryGetValue(_eEvent, out res)) {
            if (_bGetSameItemIfNoneFound) {
                ItemValue itemValue = _blockValue.ToItemValue();
                dropStacks.Add(new ItemStack(itemValue, 1));
            }
        }
        else {
            for (int i = 0; i < res.Count; i++) {
                // The int overload of Random.Range excludes its upper bound, so +1 makes MaxCount
                // reachable, e.g. min 0 and max 2 yield 0, 1 or 2. A zero count skips the entry.
                int count = UnityEngine.Random.Range(res[i].MinCount, res[i].MaxCount + 1);
                if (count > 0) {
                    ItemValue tmp = ((String.Equals(res[i].ItemName, "*")) ? _blockValue.ToItemValue() : ItemClass.GetItem(res[i].ItemName));
                    // Unknown item names that resolve to ItemValue.None are dropped silently, and
                    // the entry's Probability is compared with one random draw.
                    if (!tmp.Equals(ItemValue.None) && res[i].Probability > UnityEngine.Random.value) {
                        dropStacks.Add(new ItemStack(tmp, count));
                    }
                }
            }
        }
        for (int j = 0; j < dropStacks.Count; j++) {
            // _overallProb is applied to each stack on its own; values of 0.999 and above skip the
            // random draw and always spawn.
            if (_overallProb >= 0.999f || UnityEngine.Random.value < _overallProb) {
                IGameManager gameManager = _world.GetGameManager();
                int itype = ((int)(dropStacks[j].ItemValue.rawData));
                int cnt = dropStacks[j].Count;
                Vector3 dropPos2 = _dropPos;
                Vector3 rotation = Vector3.zero;
                Vector3 randomPosAdd2 = _randomPosAdd;
                // A lifetime above 0.001 is used as given; otherwise the item class's own drop
                // lifetime applies.
                float life = ((_lifetime > 0.001f) ? _lifetime : ItemClass.list[dropStacks[j].ItemValue.type].GetLifetimeOnDrop());
                gameManager.DropEntityItemServer(itype, cnt, dropPos2, rotation, randomPosAdd2, life, _entityId, -1);
            }
        }
    }

    /// <summary>
    /// Returns the material's Friction value.
    /// </summary>
    public float GetDensity () {
        return Material.Friction;
    }

    public virtual void OnExploded (WorldAccess _world, Vector3i _pos, int _playerThatStartedExpl) {
    }

    /// <summary>
    /// Ignores the clicked side and defers to CanPlaceBlockAt.
    /// </summary>
    public virtual bool CanPlaceAt (WorldAccess _world, Vector3i _blockPos, BlockFace _side, BlockValue _blockValue) {
        return CanPlaceBlockAt(_world, _blockPos, _blockValue);
    }

    /// <summary>
    /// Placement is allowed when the target cell holds type 0 or a block whose material is
    /// flammable or not solid.
    /// </summary>
    public virtual bool CanPlaceBlockAt (WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue) {
        int blockid = _world.GetBlock(_blockPos).Type;
        return blockid == 0 || Blocks[blockid].Material.IsFlammable || Blocks[blockid].Material.IsNotSolid;
    }

    /// <summary>
    /// Runs only on a non-remote world with physics enabled. The block falls when its stability is
    /// below the entity's weight / 10 and IsSupportedBelow is true, e.g. weight 50 gives a
    /// threshold of 5, so stability 4 qualifies.
    /// </summary>
    public virtual void ApplyGravity (WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity entity) {
        if (!_world.IsRemote() && GameManager.IsPhysicsEnabled) {
            byte stabilityValue = _world.GetStability(_x, _y, _z);
            if ((float)stabilityValue < (float)entity.GetWeight() / 10f && IsSupportedBelow(_world, _x, _y, _z)) {
                _world.AddFallingBlock(_x, _y, _z, true);
            }
        }
    }

    public virtual BlockValue UpdateBlockValue (WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, Entity2 _ea) {
        return _blockValue;
    }

    public virtual void OnPlayerCollide (WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, Entity2 _ea) {
    }

    public virtual void OnBlockDestroyed (WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, int _entityId) {
    }

    /// <summary>
    /// Gives the PickupItemName item, or the block's own item when no name is set. The bag is tried
    /// only when the inventory refuses the stack. On success it plays the pickup sound and removes
    /// the block; on failure the block stays and false is returned.
    /// </summary>
    public virtual bool OnPickedUp (WorldAccess _world, Vector3i _blockPos, BlockValue _blockValue, Entity2 _player) {
        if (!CanPickup) {
            return false;
        }
        ItemStack itemStack = new ItemStack((PickupItemName == null) ? _blockValue.ToItemValue() : ItemClass.GetItem(PickupItemName), 1);
        if (_player.inventory.AddItem(itemStack) || _player.bag.AddItem(itemStack)) {
            _world.GetGameManager().PlaySoundAtEntity(_player.entityId, "item_pickup", false);
            _world.SetBlockRPC(_blockPos, BlockValue.Air);
            return true;
        }
        return false;
    }

    public virtual bool OnEntityInside (WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue, Entity entity) {
        return false;
    }

    public virtual bool CanBeReplaced (WorldAccess _world, int _x, int _y, int _z, BlockValue _blockValue) {
        return true;
    }

    /// <summary>
    /// Writes instance slot 0, the slot read by GetBlockName and written first into the Init
    /// override warning.
    /// </summary>
    public Block SetBlockName (string _blockName) {
        SetBlockName(((byte)(0)), _blockName);
        return this;
    }

    public Block SetBlockName (byte _metadata, string _blockName) {
        blockNames[((int)(_metadata)) & 7] = _blockName;
        return this;
    }

    public string GetBlockName () {
        return blockNames[0];
    }

    /// <summary>
    /// Uses the same &amp;7 masking as SetBlockName, so instance 8 reads the slot-0 name.
    /// </summary>
    public virtual string GetTextureName (byte _textureInstance) {
        return blockNames[((int)(_textureInstance)) & 7];
    }

    /// <summary>
    /// The index is not masked, so values outside 0..15 raise an index exception.
    /// </summary>
    public void SetInstanceColor (int _instance, Color _color) {
        instanceColors[_instance] = _color;
    }

    public Color GetInstanceColor (int _instance) {
        return instanceColors[_instance];
    }

    /// <summary>
    /// Creates the instance slot on first use; this setter takes no side, while SetTextureIdForSide
    /// sets one face.
    /// </summary>
    public void SetTextureId2 (int _instance, int _textureId) {
        if (textureInstances[_instance] == null) {
            textureInstances[_instance] = new TextureInstance();
        }
        textureInstances[_instance].SetTextureId(_textureId);
    }

    public void SetTextureIdForSide (int _instance, BlockFace _side, int _textureId) {
        if (textureInstances[_instance] == null) {
            textureInstances[_instance] = new TextureInstance();
        }
        textureInstances[_instance].SetTextureId(_side, _textureId);
    }

    /// <summary>
    /// Meta selects one of the 16 slots; an empty slot gives -1, which the UV, material and
    /// particle lookups treat as "no texture".
    /// </summary>
    public int GetTextureId (BlockValue _blockValue, BlockFace _side) {
        TextureInstance inst = textureInstances[(int)_blockValue.Meta];
        if (inst != null) {
            return inst.GetTextureId(_blockValue, _side);
        }
        return -1;
    }

    /// <summary>
    /// Prefers the material attached to the face's atlas entry when the id is valid and inside the
    /// mapping. It falls back to the registry block for _blockValue.Type, which need not be this
    /// instance.
    /// </summary>
    public Block2 GetMaterialForFace (BlockValue _blockValue, BlockFace _side) {
        Block2 blockMaterial = null;
        int num = GetTextureId(_blockValue, _side);
        if (num != -1 && AtlasRegistry.Meshes[Shape.MeshIndex].vt.uvMapping.Length > num) {
            blockMaterial = AtlasRegistry.Meshes[Shape.MeshIndex].vt.uvMapping[num].material;
        }
        if (object.Equals(blockMaterial, null)) {
            blockMaterial = Blocks[_blockValue.Type].Material;
        }
        return blockMaterial;
    }

    /// <summary>
    /// Texture takes precedence over Material; null when the face material has neither.
    /// </summary>
    public string GetMaterialName (BlockValue _blockValue, BlockFace _side) {
        Block2 mat = GetMaterialForFace(_blockValue, _side);
        if (mat != null && mat.Texture != null) {
            return mat.Texture;
        }
        if (mat != null && mat.Material != null) {
            return mat.Material;
        }
        return null;
    }

    /// <summary>
    /// Ignores _blockValue and reads this block's own material, preferring DropName, then Texture,
    /// then Material.
    /// </summary>
    public string GetBlockMaterialName (BlockValue _blockValue) {
        if (Material.DropName != null) {
            return Material.DropName;
        }
        if (Material.Texture != null) {
            return Material.Texture;
        }
        if (Material.Material != null) {
            return Material.Material;
        }
        return null;
    }

    /// <summary>
    /// The atlas is chosen from the mesh of the registry block for the value's type. When no atlas
    /// colour is found, the fallback uses this instance's colour for the Meta slot.
    /// </summary>
    public Color GetParticleColor (BlockValue _blockValue, BlockFace _side) {
        Block block = Blocks[_blockValue.Type];
        TextureAtlas _atlasBlocks = AtlasRegistry.Meshes[block.Shape.MeshIndex].vt;
        int num = block.GetTextureId(_blockValue, _side);
        if (num != -1 && _atlasBlocks.uvMapping.Length > num) {
            return _atlasBlocks.uvMapping[num].color;
        }
        return instanceColors[(int)_blockValue.Meta];
    }

    /// <summary>
    /// Two passes over blockNames: one counts the named slots to size the array, the next fills it
    /// with their indices in ascending order, e.g. names in slots 0 and 3 give [0, 3].
    /// </summary>
    public virtual byte[] GetTextureInstanceIndices () {
        int num = 0;
        foreach (string str in blockNames) {
            if (str != null) {
                num++;
            }
        }
        byte[] arr = new byte[num];
        num = 0;
        for (byte i = 0; i < blockNames.Length; i++) {
            if (blockNames[(int)(i)] != null) {
                arr[num++] = i;
            }
        }
        return arr;
    }

    /// <summary>
    /// Bounds-checked first, so out-of-range values return false instead of throwing.
    /// </summary>
    public bool HasTextureInstance (int _texInst) {
        return _texInst >= 0 && _texInst < blockNames.Length && blockNames[_texInst] != null;
    }

    public static bool IsNotAir (BlockValue _blockValue) {
        return !_blockValue.Equals(BlockValue.Air);
    }

    public virtual bool IsRandomlyTicked () {
        return false;
    }

    /// <summary>
    /// Compares the whole Tags value with ==, so it matches only an identical value.
    /// </summary>
    public bool HasTag (BlockTags _tag) {
        return Tags == _tag;
    }

    /// <summary>
    /// Returns a format string whose {0} placeholder the caller must fill; null means the block
    /// offers no pickup prompt.
    /// </summary>
    public virtual string GetActivationText (BlockValue _blockValue) {
        if (!CanPickup) {
            return null;
        }
        return "Press <{0}> to pick up";
    }

    /// <summary>
    /// Spawns only when the block has a material name and the top face's material has a Material
    /// string. The effect sits half a block above the block position, and its sound name comes from
    /// this block's Material.Material plus "destroy".
    /// </summary>
    public virtual void SpawnDestroyParticles (IGameManager _gameManager, BlockValue _blockValue, Vector3i _blockPos, float _lightValue, Color _color, int _entityIdThatCaused) {
        Block2 mat = GetMaterialForFace(_blockValue, BlockFace.Top);
        string name = GetBlockMaterialName(_blockValue);
        if (name != null && mat.Material != null) {
            _gameManager.SpawnParticleEffect(new ParticleEffect("blockdestroy_" + name, World.blockToTransformPos(_blockPos) + new Vector3(0f, 0.5f, 0f), _lightValue, _color, Material.Material + "destroy", null, true), false, _entityIdThatCaused);
        }
    }

    /// <summary>
    /// Linear scan in id order, then name-slot order, skipping air fillers, so the first match
    /// wins. The result carries the id as Type and the name slot as Meta, or Air when nothing
    /// matches. Requires the registry to be allocated.
    /// </summary>
    public static BlockValue FindBlock (string _blockName) {
        for (int i = 0; i < Blocks.Length; i++) {
            if (Blocks[i] != null && !(Blocks[i] is BlockAir)) {
                for (int j = 0; j < Blocks[i].blockNames.Length; j++) {
                    if (Blocks[i].blockNames[j] != null && Blocks[i].blockNames[j].Equals(_blockName)) {
                        return new BlockValue {
                            Type = i,
                            Meta = ((byte)(j))
                        };
                    }
                }
            }
        }
        return BlockValue.Air;
    }

    /// <summary>
    /// Reads a block name stored under the given property key and resolves it with FindBlock. It
    /// throws for a missing property and for a name that resolves to air.
    /// </summary>
    public BlockValue FindBlockByProperty (string _propValue) {
        BlockValue blockValue = BlockValue.Air;
        if (!Properties.Values.ContainsKey(_propValue)) {
            throw new Exception(((("You need to specify a property with name \'" + _propValue) + "\' for the block id ") + BlockId));
        }
        blockValue = Block.FindBlock(((String)(Properties.Values[_propValue])));
        if (blockValue.Equals(BlockValue.Air)) {
            throw new Exception(("Block with name \'" + ((String)(Properties.Values[_propValue]))) + "\' not found!");
        }
        return blockValue;
    }
}
