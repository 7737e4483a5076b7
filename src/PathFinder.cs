/*
 * Searches a block grid for a route an entity can walk or climb, and returns it as a NodeCursor
 * over PathNodes ordered from start to goal, or to the nearest node reached if the goal cannot be
 * reached. Calculate passes to CreatePath, which picks the start and goal cells. FindPath then
 * runs a G+H cost search that expands each node through FindPathOptions, which collects ground
 * moves (via GetSafePoint and CheckSpace), ladder climbs and wall climbs into the shared
 * pathOptions buffer. OpenPoint caches nodes in nodeMap by coordinate hash, so a revisited cell
 * yields the same PathNode, and the open/closed flags and cost updates depend on that. The
 * instance holds per-search state that CreatePath clears, so one search must finish before the
 * next one starts.
 */
using UnityEngine;

// a simple non-threaded path module
public class PathFinder {
    /// <summary>
    /// Sentinel face value outside the named faces. It is passed as the face for start, goal and
    /// climb nodes and in IsBlockedOnFace checks.
    /// </summary>
    private const BlockFace AnyFace = (BlockFace) byte.MaxValue;

    private IBlockAccess blockAccess;
    private OpenSet openSet;
    /// <summary>
    /// Maps a cell hash to its PathNode for the current search. CreatePath clears it at the start
    /// of each search.
    /// </summary>
    private NodeMap nodeMap;
  	/// <summary>
  	/// Scratch buffer that is refilled on each expansion. Ground moves add at most 4 entries,
  	/// ladders 2 and wall climbs 8, so at most 14 of the 32 slots are used, and only the first
  	/// count returned by FindPathOptions is valid.
  	/// </summary>
  	private PathNode[] pathOptions;

    /// <summary>
    /// Capability flags fixed at construction. The exception is avoidsWater, which CreatePath turns
    /// off for one search when a drowning-capable entity starts in water, and then restores.
    /// </summary>
    private bool canOpenDoors;
    private bool canMoveBlocked;
    private bool avoidsWater;
    private bool canClimbWalls;
    private bool canClimbLadders;
    private bool canDrown;

    /// <summary>
    /// Parameters map in this order: _bDr to canOpenDoors, _bMvBl to canMoveBlocked, _bWa to
    /// avoidsWater and _bDrn to canDrown. Note that ladder climbing comes before wall climbing in
    /// the argument list.
    /// </summary>
    public PathFinder(IBlockAccess _ba, bool _bDr, bool _bMvBl, bool _bWa, bool _bDrn, bool _canClimbLadders, bool _bCanClimbWalls)
    {
        this.openSet = new OpenSet();
        this.nodeMap = new NodeMap();
        this.pathOptions = new PathNode[32];
        this.blockAccess = _ba;
        this.canOpenDoors = _bDr;
        this.canMoveBlocked = _bMvBl;
        this.avoidsWater = _bWa;
        this.canDrown = _bDrn;
        this.canClimbWalls = _bCanClimbWalls;
        this.canClimbLadders = _canClimbLadders;
    }

    public NodeCursor Calculate(Entity2 _fromEntity, Entity2 _toEntity, float _distance)
    {
        // Targets the other entity's feet: its position X and Z with its bounding-box minimum Y.
        return this.CreatePath(_fromEntity, _toEntity.position.x, _toEntity.boundingBox.min.y, _toEntity.position.z, _distance);
    }

    public NodeCursor Calculate(Entity2 _entity, int _x, int _y, int _z, float _distance)
    {
        // Adds 0.5 to aim at the block centre. CreatePath then subtracts half the entity's width,
        // so _x = 10 with width 0.6 gives 10.5 - 0.3 = 10.2, which floors back to cell 10.
        return this.CreatePath(_entity, _x + 0.5f, _y + 0.5f, _z + 0.5f, _distance);
    }

    private NodeCursor CreatePath(Entity2 _entity, double _x, double _y, double _z, float _distance)
    {
        this.openSet.Clear();
        this.nodeMap.Clear();
        // Saves avoidsWater so the line after FindPath can restore it whichever branch ran.
        bool flag = this.avoidsWater;
        int num;
        // An entity that can drown and is in water starts from the first non-liquid cell above its
        // feet in its own column. Water is allowed for this search so that CheckSpace does not
        // reject the route out.
        if (this.canDrown && _entity.IsInWater())
        {
            num = (int) _entity.boundingBox.min.y;
            int type = this.blockAccess.GetBlock(GameUtils.Floor(_entity.position.x), num, GameUtils.Floor(_entity.position.z)).type;
            while (Block.Blocks[type].Material.IsLiquid)
            {
                ++num;
                type = this.blockAccess.GetBlock(GameUtils.Floor(_entity.position.x), num, GameUtils.Floor(_entity.position.z)).type;
            }
            flag = this.avoidsWater;
            this.avoidsWater = false;
        }
        else
            num = GameUtils.Floor(_entity.boundingBox.min.y + 0.5);
        // A null target means OpenPoint applies no distance limit to the start or goal node.
        PathNode startPoint = this.OpenPoint(GameUtils.Floor(_entity.boundingBox.min.x), num, GameUtils.Floor(_entity.boundingBox.min.z), AnyFace, 0.0f, null, 0.0f);
        PathNode endPoint = this.OpenPoint(GameUtils.Floor(_x - _entity.width / 2f), GameUtils.Floor(_y), GameUtils.Floor(_z - _entity.depth / 2f), AnyFace, 0.0f, null, 0.0f);
        // Clearance box in whole cells, one more than each dimension and then floored. Width 0.6
        // and height 1.8 give a box 1 cell wide and 2 cells tall.
        PathNode size = new PathNode(GameUtils.Floor(_entity.width + 1f), GameUtils.Floor(_entity.height + 1f), GameUtils.Floor(_entity.depth + 1f));
        NodeCursor path = this.FindPath(_entity, startPoint, endPoint, size, _distance);
        this.avoidsWater = flag;
        return path;
    }

    private NodeCursor FindPath(Entity2 _entity, PathNode _start, PathNode _end, PathNode _size, float _distance)
    {
        // The start node costs nothing to reach, so its F equals its heuristic distance to the
        // goal.
        _start.GCost = 0.0f;
        _start.HCost = _start.DistanceTo(_end);
        _start.FCost = _start.HCost;
        _start.Offset = Vector3.zero;
        // A climbing entity starts as a climb node weighted by its current yaw, like the nodes the
        // ladder code creates.
        _start.IsOnTop = _entity.Climbing;
        if (_entity.Climbing)
        {
            _start.IsOpen = true;
            _start.Weight = _entity.yaw;
        }
        // If the start cell is solid on any face and has headroom above, the start is raised one
        // block. If the cell is empty and the block below has jump faces, only that block's
        // horizontal step offset is kept.
        BlockValue rBlockValue1 = this.blockAccess.GetBlock(_start.X, _start.Y, _start.Z);
        if (rBlockValue1.type > 0)
        {
            Block rBlock = Block.Blocks[rBlockValue1.type];
            if (rBlock.IsBlockedOnFace(rBlockValue1, AnyFace))
            {
                int _overrideType = this.CheckSpace(_entity, _start, _start.X, _start.Y + 1, _start.Z, _size, BlockFace.None);
                if (_overrideType == 1)
                    _start.Offset = new Vector3(0.0f, 1f, 0.0f);
            }
        }
        else
        {
            BlockValue rBlockValue2 = this.blockAccess.GetBlock(_start.X, _start.Y - 1, _start.Z);
            if (rBlockValue2.type > 0)
            {
                Block rBlock = Block.Blocks[rBlockValue2.type];
                BlockFaceFlag blockFaceFlag = rBlock.GetJumpFaces(rBlockValue2, 0.0f);
                if (blockFaceFlag != BlockFaceFlag.None)
                {
                    BlockFace face = BlockFaceFlags.ToBlockFace(blockFaceFlag);
                    _start.Offset = rBlock.GetStepMoveOffset(rBlockValue2, face, face, _entity.stepHeight);
                    _start.Offset.y = 0.0f;
                }
            }
        }
        this.openSet.Clear();
        this.openSet.Add(_start);
        // Fallback target, used if the queue empties before the goal is dequeued.
        PathNode closest = _start;
        while (!this.openSet.IsEmpty())
        {
            PathNode current = this.openSet.Dequeue();
            if (current.Equals(_end))
                return this.CreateEntityPath(_start, _end);
            // A node is preferred when it is closer to the goal in 3D. While the fallback is still
            // the start, a node closer only horizontally also replaces it, so a route that must
            // climb or drop can still be returned.
            if (current.DistanceTo(_end) < closest.DistanceTo(_end))
                closest = current;
            else if ((object) closest == (object) _start && current.DistanceXZTo(_end) < closest.DistanceXZTo(_end))
                closest = current;
            // Marking the node closed before expanding it makes OpenPoint return null for it, so
            // no neighbour can offer it again.
            current.IsClosed = true;
            int num = this.FindPathOptions(_entity, current, _size, _end, _distance);
            for (int index = 0; index < num; ++index)
            {
                PathNode option = this.pathOptions[index];
                // The step cost is the 3D distance between cell coordinates.
                float cost = current.GCost + current.DistanceTo(option);
                // HasIndex is the test for whether a node is already queued. A queued node is
                // re-parented only when the new route is cheaper, and its priority is then updated
                // in place. A new node gets its F cost and is added to the queue.
                if (!option.HasIndex() || cost < option.GCost)
                {
                    option.Parent = current;
                    option.GCost = cost;
                    option.HCost = option.DistanceTo(_end);
                    if (option.HasIndex())
                        this.openSet.ChangeDistance(option, option.GCost + option.HCost);
                    else
                    {
                        option.FCost = option.GCost + option.HCost;
                        this.openSet.Add(option);
                    }
                }
            }
        }
        // Returns null when no expanded node became a better fallback than the start.
        return (object) closest == (object) _start ? null : this.CreateEntityPath(_start, closest);
    }

    private int FindPathOptions(Entity2 _entity, PathNode _current, PathNode _size, PathNode _target, float _maxDistance)
    {
        // Ground, ladder and wall-climb moves are appended in that order, each continuing from the
        // previous count.
        int count = 0;
        int result = this.AddGroundOptions(count, _entity, _current, _size, _target, _maxDistance);
        if (this.canClimbLadders)
            result = this.AddLadderOptions(result, _entity, _current, _size, _target, _maxDistance);
        if (this.canClimbWalls)
            result = this.AddWallClimbOptions(result, _entity, _current, _size, _target, _maxDistance);
        return result;
    }

    private int AddGroundOptions(int _count, Entity2 _entity, PathNode _current, PathNode _size, PathNode _target, float _maxDistance)
    {
        // This value becomes the step-up passed to GetSafePoint. It is 1 only when the space above
        // the current node is clear without liquid.
        int _overrideType = 0;
        if (this.CheckSpace(_entity, _current, _current.X, _current.Y + 1, _current.Z, _size, BlockFace.None) == 1)
            _overrideType = 1;
        // Centre column of the footprint, using integer division: size.X = 3 gives X + 1.
        Vector3i vector3i = new Vector3i(_current.X + _size.X / 2, _current.Y, _current.Z + _size.Z / 2);
        BlockValue rBlockValue = this.blockAccess.GetBlock(vector3i.x, vector3i.y, vector3i.z);
        Block block = Block.Blocks[rBlockValue.type];
        bool flag = _overrideType > 0;
        BlockFaceFlag jumpFaces = block.GetJumpFaces(rBlockValue, _entity.stepHeight);
        // When the centre block has jump faces, step-up also requires its step height to be at
        // most one block. Without headroom, step-up is always off.
        if (jumpFaces != BlockFaceFlag.None)
            flag = flag && block.GetStepHeightOnFace(rBlockValue, BlockFace.None) <= 1.0f;
        if (!flag)
            _overrideType = 0;
        bool north = (jumpFaces & BlockFaceFlag.North) == BlockFaceFlag.North;
        bool south = (jumpFaces & BlockFaceFlag.South) == BlockFaceFlag.South;
        bool east = (jumpFaces & BlockFaceFlag.East) == BlockFaceFlag.East;
        bool west = (jumpFaces & BlockFaceFlag.West) == BlockFaceFlag.West;
        // A direction is tried when step-up is allowed or when the centre block has no jump face
        // on that side. North is +Z, south is -Z, east is +X and west is -X.
        if (flag || !north)
            _count = this.AddOption(_count, _entity, _current, block, rBlockValue, _current.X, _current.Y, _current.Z + 1, _size, _overrideType, _target, _maxDistance, BlockFace.North);
        if (flag || !south)
            _count = this.AddOption(_count, _entity, _current, block, rBlockValue, _current.X, _current.Y, _current.Z - 1, _size, _overrideType, _target, _maxDistance, BlockFace.South);
        if (flag || !east)
            _count = this.AddOption(_count, _entity, _current, block, rBlockValue, _current.X + 1, _current.Y, _current.Z, _size, _overrideType, _target, _maxDistance, BlockFace.East);
        if (flag || !west)
            _count = this.AddOption(_count, _entity, _current, block, rBlockValue, _current.X - 1, _current.Y, _current.Z, _size, _overrideType, _target, _maxDistance, BlockFace.West);
        return _count;
    }

    private int AddOption(
        int _count,
        Entity2 _entity,
        PathNode _current,
        Block _block,
        BlockValue _blockValue,
        int _x,
        int _y,
        int _z,
        PathNode _size,
        int _stepUp,
        PathNode _target,
        float _maxDistance,
        BlockFace _face)
    {
        // Only non-null points are stored, so the count grows by at most one per call.
        PathNode option = this.GetSafePoint(_entity, _current, _block, _blockValue, _x, _y, _z, _size, _stepUp, _face, _target, _maxDistance);
        if (option != null)
            this.pathOptions[_count++] = option;
        return _count;
    }

    private int AddLadderOptions(int _count, Entity2 _entity, PathNode _current, PathNode _size, PathNode _target, float _maxDistance) => this.AddLadderClimbOptions(_count, _entity, _current, _size, _target, _maxDistance);

    private int AddLadderClimbOptions(int _count, Entity2 _entity, PathNode _current, PathNode _size, PathNode _target, float _maxDistance)
    {
        // Counts the climbable column upward from the current cell. At least 2 cells are required.
        int num = this.CountClimbableBlocks(_entity, _current, _current.X, _current.Y, _current.Z, 1, _size, true);
        if (num < 2)
            return _count;
        // Candidates are placed num+1 and num cells above the current node. For example, num = 3
        // gives Y+4 and Y+3.
        int _calcYaw = num + 1;
        float num1 = 0.0f;
        BlockValue rBlockValue = this.blockAccess.GetBlock(_current.X, _current.Y, _current.Z);
        if (rBlockValue.type > 0)
        {
            Block rBlock = Block.Blocks[rBlockValue.type];
            // The node weight is the yaw of the direction of the current block's jump faces, or 0
            // when the cell is empty.
            num1 = BlockFaceFlags.YawForDirection(BlockFaceFlags.ToBlockFace(rBlock.GetJumpFaces(rBlockValue, 0.0f)));
        }
        for (int index = 0; index < 2; ++index)
        {
            int num2 = _calcYaw - index;
            // A candidate is kept only if some side neighbour at that height has room to step off
            // onto.
            if (this.HasFreeSide(_entity, _current, _current.X, _current.Y + num2, _current.Z, _size))
            {
                PathNode point = this.OpenPoint(_current.X, _current.Y + num2, _current.Z, AnyFace, 0.0f, _target, _maxDistance);
                if (point != null)
                {
                    point.IsOnTop = true;
                    point.IsOpen = true;
                    point.Weight = num1;
                    this.pathOptions[_count++] = point;
                }
            }
        }
        return _count;
    }

    private bool HasFreeSide(Entity2 _entity, PathNode _current, int _x, int _y, int _z, PathNode _size)
    {
        // Returns true on the first of the four side neighbours whose CheckSpace result is 1; a
        // result of 2 (liquid present) does not count.
        if (this.CheckSpace(_entity, _current, _x, _y, _z + 1, _size, BlockFace.North) == 1)
            return true;
        if (this.CheckSpace(_entity, _current, _x, _y, _z - 1, _size, BlockFace.South) == 1)
            return true;
        if (this.CheckSpace(_entity, _current, _x + 1, _y, _z, _size, BlockFace.East) == 1)
            return true;
        return this.CheckSpace(_entity, _current, _x - 1, _y, _z, _size, BlockFace.West) == 1;
    }

    private int CountClimbableBlocks(Entity2 _entity, PathNode _current, int _x, int _y, int _z, int _direction, PathNode _size, bool _isLadder)
    {
        int num1 = 0;
        // The scan stops at the first cell that fails, with a cap of 1000 cells.
        for (int index = 0; index < 1000; ++index)
        {
            int num2 = _y + index * _direction;
            BlockValue rBlockValue = this.blockAccess.GetBlock(_x, num2, _z);
            int type = rBlockValue.type;
            bool flag = type > 0;
            if (flag)
            {
                Block rBlock = Block.Blocks[type];
                // In ladder mode a cell counts if it is non-empty, randomly ticked and clear by
                // CheckSpace. Otherwise it counts if it is non-empty, not liquid and blocked on a
                // face.
                if (_isLadder)
                {
                    if (!rBlock.IsRandomlyTicked())
                        flag = false;
                    else if (this.CheckSpace(_entity, _current, _x, num2, _z, _size, BlockFace.None) != 1)
                        flag = false;
                }
                else if (rBlock.Material.IsLiquid || !rBlock.IsBlockedOnFace(rBlockValue, AnyFace))
                    flag = false;
            }
            if (flag)
                ++num1;
            else
                break;
        }
        return num1;
    }

    private int AddWallClimbOptions(int _count, Entity2 _entity, PathNode _current, PathNode _size, PathNode _target, float _maxDistance)
    {
        // Each side counts a solid column in the neighbour starting at the current height, but the
        // resulting nodes are placed above the current cell itself.
        _count = this.AddWallClimbOption(_count, _entity, _current, _current.X, _current.Y, _current.Z + 1, _size, _target, _maxDistance, BlockFace.North);
        _count = this.AddWallClimbOption(_count, _entity, _current, _current.X, _current.Y, _current.Z - 1, _size, _target, _maxDistance, BlockFace.South);
        _count = this.AddWallClimbOption(_count, _entity, _current, _current.X + 1, _current.Y, _current.Z, _size, _target, _maxDistance, BlockFace.East);
        _count = this.AddWallClimbOption(_count, _entity, _current, _current.X - 1, _current.Y, _current.Z, _size, _target, _maxDistance, BlockFace.West);
        return _count;
    }

    private int AddWallClimbOption(
        int _count,
        Entity2 _entity,
        PathNode _current,
        int _x,
        int _y,
        int _z,
        PathNode _size,
        PathNode _target,
        float _maxDistance,
        BlockFace _face)
    {
        int num = this.CountClimbableBlocks(_entity, _current, _x, _y, _z, 1, _size, false);
        if (num < 2)
            return _count;
        int _calcYaw = num + 1;
        for (int index = 0; index < 2; ++index)
        {
            int num1 = _calcYaw - index;
            if (this.HasFreeSide(_entity, _current, _current.X, _current.Y + num1, _current.Z, _size))
            {
                PathNode point = this.OpenPoint(_current.X, _current.Y + num1, _current.Z, AnyFace, 0.0f, _target, _maxDistance);
                if (point != null)
                {
                    point.IsOnTop = true;
                    point.IsOpen = true;
                    // The weight is the yaw toward the wall face that was climbed.
                    point.Weight = BlockFaceFlags.YawForDirection(_face);
                    this.pathOptions[_count++] = point;
                }
            }
        }
        return _count;
    }

    private PathNode GetSafePoint(
        Entity2 _entity,
        PathNode _current,
        Block _block,
        BlockValue _blockValue,
        int _x,
        int _y,
        int _z,
        PathNode _size,
        int _stepUp,
        BlockFace _face,
        PathNode _target,
        float _maxDistance)
    {
        PathNode point1 = null;
        // CheckSpace results: 0 means blocked, -1 means liquid while avoiding water, 1 means
        // clear, and 2 means clear but with liquid somewhere in the box.
        int num1 = this.CheckSpace(_entity, _current, _x, _y, _z, _size, _face);
        // A space that contains liquid is accepted as is, with no step-up or fall handling.
        if (num1 == 2)
            return this.CreatePointFromBlock(_entity, _current, _block, _blockValue, _x, _y, _z, _size, _face, _target, _maxDistance);
        bool flag1 = true;
        if (num1 == 1)
        {
            PathNode point2 = this.CreatePointFromBlock(_entity, _current, _block, _blockValue, _x, _y, _z, _size, _face, _target, _maxDistance);
            // A raised offset means the point is a step onto a higher block. It then needs
            // headroom one cell up, and both step-up and the fall check are turned off.
            if (point2 != null && point2.Offset.y > 0.0f)
            {
                if (this.CheckSpace(_entity, _current, _x, _y + 1, _z, _size, BlockFace.None) != 1)
                    point2 = null;
                _stepUp = 0;
                flag1 = false;
            }
            point1 = point2;
        }
        // Before stepping up, a block above the current cell with a jump face on its bottom or on
        // the moving side cancels both the point and the step-up.
        if (point1 != null && point1.Offset.y > 0.0f || point1 == null && _stepUp > 0)
        {
            BlockValue rBlockValue = this.blockAccess.GetBlock(_current.X, _current.Y + 1, _current.Z);
            int type = rBlockValue.type;
            if (type > 0)
            {
                Block rBlock = Block.Blocks[type];
                BlockFaceFlag jumpFaces = rBlock.GetJumpFaces(rBlockValue, _entity.stepHeight);
                BlockFaceFlag blockFaceFlag = jumpFaces & (BlockFaceFlag.Bottom | BlockFaceFlags.FromBlockFace(_face));
                if (blockFaceFlag != BlockFaceFlag.None)
                {
                    point1 = null;
                    _stepUp = 0;
                }
            }
        }
        // With nothing usable at this level, the code tries the cell one step higher and moves _y
        // to match.
        if (point1 == null && _stepUp > 0 && num1 != -3 && num1 != -4 && this.CheckSpace(_entity, _current, _x, _y + _stepUp, _z, _size, _face) == 1)
        {
            point1 = this.CreatePointFromBlock(_entity, _current, _block, _blockValue, _x, _y + _stepUp, _z, _size, _face, _target, _maxDistance);
            _y += _stepUp;
        }
        // The point descends while the cell below is clear, to at most 3 blocks. When the fourth
        // clear cell is found below, num2 reaches 4 and the move is rejected as too far a drop.
        if (point1 != null && flag1)
        {
            int num2 = 0;
            num1 = 0;
            while (_y > 0)
            {
                num1 = this.CheckSpace(_entity, _current, _x, _y - 1, _z, _size, BlockFace.None);
                if (this.avoidsWater && num1 == -1)
                    return null;
                if (num1 != 1)
                    break;
                if (++num2 >= 4)
                    return null;
                if (--_y > 0)
                    point1 = this.CreatePointFromBlock(_entity, _current, _block, _blockValue, _x, _y, _z, _size, BlockFace.None, _target, _maxDistance);
            }
            if (num1 == -2)
                return null;
        }
        return point1;
    }

    private PathNode CreatePointFromBlock(
        Entity2 _entity,
        PathNode _current,
        Block _block,
        BlockValue _currentBlockValue,
        int _x,
        int _y,
        int _z,
        PathNode _size,
        BlockFace _face,
        PathNode _target,
        float _maxDistance)
    {
        // _block is the block at the current node's footprint centre. If it has a jump face toward
        // this move, the offset is taken from the current cell, with the opposite face as exit.
        // Otherwise the offset is taken from the target cell's own block.
        BlockFaceFlag jumpFaces = _block.GetJumpFaces(_currentBlockValue, _entity.stepHeight);
        return (jumpFaces & BlockFaceFlags.FromBlockFace(_face)) != BlockFaceFlag.None ? this.OpenPoint(_x, _y, _z, _current.X, _current.Y, _current.Z, _face, BlockFaceFlags.OppositeFace(_face), _entity.stepHeight, _target, _maxDistance) : this.OpenPoint(_x, _y, _z, BlockFaceFlags.OppositeFace(_face), _entity.stepHeight, _target, _maxDistance);
    }

    private PathNode OpenPoint(
        int _x,
        int _y,
        int _z,
        BlockFace _face,
        float _stepHeight,
        PathNode _target,
        float _maxDistance)
    {
        return this.OpenPoint(_x, _y, _z, _x, _y, _z, _face, _face, _stepHeight, _target, _maxDistance);
    }

    private PathNode OpenPoint(
        int _x,
        int _y,
        int _z,
        int _blockX,
        int _blockY,
        int _blockZ,
        BlockFace _face,
        BlockFace _exitFace,
        float _stepHeight,
        PathNode _target,
        float _maxDistance)
    {
        // Reuses the cached node for this cell, or creates and registers one.
        int key = PathNode.ComputeHash(_x, _y, _z);
        PathNode node = this.nodeMap.Lookup(key) as PathNode;
        if (node == null)
        {
            node = new PathNode(_x, _y, _z);
            this.nodeMap.Add(key, node);
        }
        // Closed nodes are never returned, so they cannot reappear as options.
        if (node.IsClosed)
            return null;
        // Cells at or beyond _maxDistance from the target are refused. A null target disables this
        // limit.
        if (_target != null && node.DistanceTo(_target) >= _maxDistance)
            return null;
        // The offset is reset on every call, because node objects are shared across the whole
        // search.
        node.Offset = Vector3.zero;
        BlockValue rBlockValue = this.blockAccess.GetBlock(_blockX, _blockY, _blockZ);
        int type = rBlockValue.type;
        if (type > 0)
        {
            Block rBlock = Block.Blocks[type];
            // If the block has a jump face matching the entry face, it uses the block's step
            // offset. Otherwise only the block's step height is applied as a vertical offset.
            BlockFaceFlag jumpFaces = rBlock.GetJumpFaces(rBlockValue, _stepHeight) & BlockFaceFlags.FromBlockFace(_face);
            if (jumpFaces != BlockFaceFlag.None)
                node.Offset = rBlock.GetStepMoveOffset(rBlockValue, _face, _exitFace, _stepHeight);
            else
                node.Offset = new Vector3(0.0f, rBlock.GetStepHeightOnFace(rBlockValue, BlockFace.None), 0.0f);
        }
        return node;
    }

    private int CheckSpace(Entity2 _entity, PathNode _current, int _x, int _y, int _z, PathNode _size, BlockFace _face)
    {
        bool flag = false;
        // Footprint half-widths: size.X = 1 scans only column _x, while size.X = 3 gives
        // half-width Floor(1 + 0.5) = 1, so columns _x-1 to _x+1 are scanned.
        BlockFace blockFace = BlockFaceFlags.OppositeFace(_face);
        Vector3 vector3 = new Vector3(_current.X, _current.Y, _current.Z);
        int num1 = (int) System.Math.Floor((_size.X - 1) / 2.0 + 0.5);
        int num2 = (int) System.Math.Floor((_size.Z - 1) / 2.0 + 0.5);
        for (int index1 = _x - num1; index1 <= _x + num1; ++index1)
        {
            BlockFaceFlag sideFlagsX = BlockFaceFlag.None;
            if (index1 > _x - num1)
                sideFlagsX |= BlockFaceFlag.West;
            if (index1 < _x + num1)
                sideFlagsX |= BlockFaceFlag.East;
            // Covers heights _y through _y + size.Y - 1.
            for (int index2 = _y; index2 < _y + _size.Y; ++index2)
            {
                BlockFaceFlag sideFlagsY = BlockFaceFlag.None;
                if (index2 > _y)
                    sideFlagsY |= BlockFaceFlag.Bottom;
                if (index2 < _y + _size.Y)
                    sideFlagsY |= BlockFaceFlag.Top;
                for (int index3 = _z - num2; index3 <= _z + num2; ++index3)
                {
                    BlockFaceFlag sideFlagsZ = BlockFaceFlag.None;
                    if (index3 > _z - num2)
                        sideFlagsZ |= BlockFaceFlag.South;
                    if (index3 < _z + num2)
                        sideFlagsZ |= BlockFaceFlag.North;
                    BlockValue rBlockValue = this.blockAccess.GetBlock(index1, index2, index3);
                    int type = rBlockValue.type;
                    if (type > 0)
                    {
                        Block rBlock = Block.Blocks[type];
                        // Marks the cell in the target column at the current node's height.
                        bool flag2 = index1 == _x && index2 == _current.Y && index3 == _z;
                        BlockFaceFlag _testFaceFlags = BlockFaceFlag.None;
                        // When the opposite of _face is not None, inner box sides plus the sides
                        // facing the current node are tested. Any jump face there blocks the move,
                        // except the face looking back toward the current node on the marked cell.
                        if (blockFace != BlockFace.None)
                        {
                            _testFaceFlags = sideFlagsX | sideFlagsZ;
                            _testFaceFlags |= BlockFaceFlags.FrontSidesFromPosition(new Vector3i(index1, index2, index3), vector3);
                            if (_testFaceFlags != BlockFaceFlag.None)
                            {
                                BlockFaceFlag jumpFaces = rBlock.GetJumpFaces(rBlockValue, _entity.stepHeight) & _testFaceFlags;
                                if (flag2)
                                {
                                    jumpFaces &= ~BlockFaceFlags.FromBlockFace(blockFace);
                                    _testFaceFlags &= ~BlockFaceFlags.FromBlockFace(blockFace);
                                }
                                if (jumpFaces != BlockFaceFlag.None)
                                    return 0;
                            }
                        }
                        // Randomly ticked blocks skip the liquid, door and blocked checks.
                        if (!rBlock.IsRandomlyTicked())
                        {
                            // Liquid either marks the space (result 2) or rejects it with -1 when
                            // avoiding water.
                            if (rBlock.Material.IsLiquid)
                            {
                                if (!this.avoidsWater)
                                    flag = true;
                                else
                                    return -1;
                            }
                            else if (!this.canOpenDoors && Block.Blocks[type].HasTag(BlockTags.Door))
                                return 0;
                            // Liquid cells also reach this test. Doors and windows are ignored
                            // here only for entities that can move blocked cells.
                            if (rBlock.IsBlockedOnFace(rBlockValue, _testFaceFlags) && !(this.canMoveBlocked && (Block.Blocks[type].HasTag(BlockTags.Door) || Block.Blocks[type].HasTag(BlockTags.Window))))
                                return 0;
                        }
                    }
                }
            }
        }
        return !flag ? 1 : 2;
    }

    private NodeCursor CreateEntityPath(PathNode _start, PathNode _end)
    {
        // Counts the nodes in the parent chain. The 1000-node cap stops a parent cycle from
        // looping forever.
        int num = 1;
        for (PathNode node = _end; node.Parent != null; node = node.Parent)
        {
            ++num;
            if (num > 1000)
            {
                Debug.LogError("createEntityPath: loop detected!");
                return null;
            }
        }
        // Fills the array from the back. A chain end→a→start gives num = 3, so path[2] = end,
        // path[1] = a and path[0] = start.
        PathNode[] path = new PathNode[num];
        PathNode _point = _end;
        path[--num] = _point;
        while (_point.Parent != null)
        {
            _point = _point.Parent;
            path[--num] = _point;
        }
        return new NodeCursor(path);
    }
}
