/*
 * Steers one entity along block paths. FindPath and FindPathToEntity run PathFinder inside a
 * PathWorldRegion boxed around the entity, or, for targets at or beyond maxPathLength, only toward
 * a point 10 units in their direction; SetPath installs the result and restarts the stuck timer.
 * Each UpdateNavigation call counts a tick, lets PathFollow advance or drop the cursor, and passes
 * the current node and speed to the entity's move helper.
 */
using System;
using UnityEngine;

public class PathNavigator
{
    private Entity2 entity; // entity we are responsible for
    private World world; // current world
    private NodeCursor currentPath; // current path

    /// <summary>
    /// Handed to the move helper with each goal point; SetPath replaces it only when the path has
    /// nodes.
    /// </summary>
    private float speed; // speed multiplier

    // Sq dist before considering new path
    private float maxDistanceSq;
    private float maxPathLength; // max path distance (when compared to entity position)
    private bool avoidSky; // cut the path before nodes open to the sky
    private int totalTicks; // tick counter
    /// <summary>
    /// With lastPosCheck, the tick and pathable position of the last stuck check or successful
    /// SetPath.
    /// </summary>
    private int ticksAtLastPos; // stuck testing vars
    private Vector3 lastPosCheck;
    private bool isWoodenDoorAllowed; // is wooden door allowed
    private bool isMovementBlocksAllowed; // are movement blocks allowed
    private bool isPathingInWater; // can be path through water
    private bool canDrown; // entity can drown

    public PathNavigator(Entity2 _ea, World _world, float _mpl)
    {
        this.avoidSky = false;
        lastPosCheck = new Vector3(0f, 0f, 0f);
        isWoodenDoorAllowed = true;
        isMovementBlocksAllowed = false;
        isPathingInWater = false;
        canDrown = false;

        entity = _ea;
        world = _world;
        maxPathLength = _mpl;
        maxDistanceSq = _mpl * _mpl;
    }

    public void SetPathingInWater(bool _b)
    {
        isPathingInWater = _b;
    }

    public void SetMovementBlocksAllowed(bool _b)
    {
        isMovementBlocksAllowed = _b;
    }

    public bool IsMovementBlocksAllowed()
    {
        return isMovementBlocksAllowed;
    }

    public void SetSpeed(float _b)
    {
        speed = _b;
    }

    public void SetCanDrown(bool _b)
    {
        canDrown = _b;
    }

    public NodeCursor FindPath(float _x, float _y, float _z)
    {
        // Returns null unless the entity is on the ground, climbing, or in liquid while canDrown
        // is set.
        if (!CanNavigate())
            return null;
        var ix = GameUtils.Floor(_x);
        var iz = GameUtils.Floor(_z);
        NodeCursor pe = null;

        Vector3 src = new Vector3(_x, _y, _z);

        // Compares squared distances; with maxPathLength 20, maxDistanceSq is 400, so a target 25
        // away gives 625 >= 400 and uses CalculatePathTowards.
        if (entity.GetDistanceSq(src) >= maxDistanceSq)
        {
            pe = CalculatePathTowards(src);
        }
        else
        {
            // (int) truncates toward zero while Floor rounds down, so _y = -0.5 becomes 0 where x
            // or z would become -1.
            pe = CalculatePath(entity, ix, (int) _y, iz, maxPathLength, isWoodenDoorAllowed, isMovementBlocksAllowed, isPathingInWater, canDrown);
        }

        return pe;
    }

    public bool SetPath(NodeCursor _pe, float _speed)
    {
        if (_pe == null)
        {
            currentPath = null;
            return false;
        }

        // An equal path leaves the already installed cursor in place.
        if (!_pe.Equals(currentPath))
        {
            currentPath = _pe;
        }

        if (avoidSky)
        {
            RemoveSkyVisibleNodes();
        }

        WorldUtils.DebugDrawPath(entity, currentPath, Color.yellow);

        // if there are no nodes in the path, its a bad path
        if (currentPath.GetCount() == 0)
        {
            // The empty cursor stays in currentPath, while speed and the stuck timer keep their
            // old values.
            return false;
        }


        speed = _speed;
        // Restarts the stuck check so its 100-tick window counts from the new path.
        ticksAtLastPos = totalTicks;
        lastPosCheck = GetEntityPosition();
        return true;
    }

    public NodeCursor FindPathToEntity(Entity2 _entity)
    {
        if (!CanNavigate())
            return null;
        NodeCursor pe = null;
        if (_entity.GetDistanceSq(entity) >= maxDistanceSq)
        {
            pe = CalculatePathTowards(_entity.transform.position);
        }
        else
        {
            pe = CalculatePathToEntity(entity, _entity, maxPathLength, isWoodenDoorAllowed, isMovementBlocksAllowed, isPathingInWater, canDrown);
        }

        return pe;
    }

    private NodeCursor CalculatePathTowards(Vector3 target)
    {
        Vector3 entityPos = entity.position;
       // Aims 10 units along the straight line to the target: from (0,0,0) toward (30,0,40) the
       // step target is (6,0,8), searched with a 16-unit limit.
       Vector3 stepTarget = entityPos + (target - entityPos).normalized * 10f;
        Vector3i blockPos = World.WorldToBlockPos(stepTarget);
        return CalculatePath(entity, blockPos.x, blockPos.y, blockPos.z, 16f, isWoodenDoorAllowed, isMovementBlocksAllowed, isPathingInWater, canDrown);
    }

    public bool NavigateTo(float _x, float _y, float _z, float _speed)
    {
        NodeCursor _pe = FindPath(GameUtils.Floor(_x), (int) _y, GameUtils.Floor(_z));
        return SetPath(_pe, _speed);
    }

    public bool NavigateToEntity(Entity2 _entity, float _speed)
    {
        NodeCursor _pe1 = FindPathToEntity(_entity);
        if (_pe1 != null)
        {
            return SetPath(_pe1, _speed);
        }

        return false;
    }

    public NodeCursor GetPath()
    {
        return currentPath;
    }

    public void UpdateNavigation()
    {
        // Counts every call, even without a path, so the stuck check in PathFollow measures calls
        // to this method.
        ++totalTicks;
        if (IsPathDone())
        {
            return;
        }

        // Off the ground and neither climbing nor swimming, the index is not advanced, but the
        // current node is still sent as the goal.
        if (CanNavigate())
        {
            PathFollow();
        }

        // no path?
        if (IsPathDone())
        {
            return;
        }

        // Reached only with a node left after PathFollow, which may have cleared or finished the
        // path.
        PathNode node = currentPath.currentNode;
        entity.GetMoveHelper().SetGoalPoint(node, speed);
    }

    private void PathFollow()
    {
        var tmpPos = GetEntityPosition();

        // First pass: from the current index, find the first node the entity is not yet level with
        // and cap advancement there, with maxIndex one past it; with no such node all remaining
        // nodes may be passed.
        int maxIndex = currentPath.GetCount();
        for (int index = currentPath.GetIndex(); index < currentPath.GetCount(); ++index)
        {
            PathNode tmpNode = currentPath.GetNodeAt(index);
            if (tmpNode.IsOnTop)
                continue;
            int blockY = tmpNode.Y;
            bool nodeWalkOverDestination = tmpNode.Offset.y > 0.0;
            // tmpPos.y is a whole number, so an entity at y 5 caps at a flat node with Y 6, and a
            // node at Y 5 with Offset.y 0.5 also caps, since 5 - 5 = 0 < 0.35.
            bool currentEntityPosHigherNode = blockY != tmpPos.y && !nodeWalkOverDestination;
            bool distToHigherNode = tmpPos.y - blockY < tmpNode.Offset.y * 0.7f;
            if (currentEntityPosHigherNode || distToHigherNode)
            {
                maxIndex = index + 1;
                break;
            }
        }

        // Second pass: on-top nodes, and nodes just before one, count as reached only within
        // width² and snap the entity onto them, otherwise the pass stops; other nodes do not stop
        // it, so a reached later node skips unreached earlier ones.
        float widthSq = entity.width * entity.width;
        for (int index = currentPath.GetIndex(); index < maxIndex; ++index)
        {
            PathNode tmpNode = currentPath.GetNodeAt(index);
            Vector3 v2XZ = tmpNode.GetWorldPosition(entity);
            bool nextIsOnTop = false;
            if (index + 1 < currentPath.GetCount())
                nextIsOnTop = currentPath.GetNodeAt(index + 1).IsOnTop;
            Vector3 delta = v2XZ - tmpPos;
            float sqrMagnitude = delta.sqrMagnitude;
            if (tmpNode.IsOnTop || nextIsOnTop)
            {
                if ((double) sqrMagnitude < (double) widthSq)
                {
                    entity.SetPosXZ(v2XZ.x, v2XZ.z);
                    entity.Climbing = false;
                    currentPath.SetIndex(index + 1);
                }
                else
                    break;
            }
            else if ((double) tmpNode.Offset.y > 0.0)
            {
                // Raised nodes count as reached within 3 × width²: for width 0.6 that is 1.08,
                // about 1.04 units.
                if ((double) sqrMagnitude < (double) widthSq * 3.0)
                    currentPath.SetIndex(index + 1);
            }
            else if (index + 1 == maxIndex)
            {
                // The last node before maxIndex needs width² / 2: for width 0.6 that is 0.18,
                // about 0.42 units.
                if ((double)sqrMagnitude < (double)widthSq / 2.0)
                    currentPath.SetIndex(index + 1);
            }
            else if ((double)sqrMagnitude < (double)widthSq)
                currentPath.SetIndex(index + 1);
        }

        // Footprint for the straight-line test: width 0.6 gives 1 block and height 1.8 gives 2.
        int entityWidth = (int)Mathf.Ceil(entity.width);
        int entityHeight = (int) entity.height + 1;
        int v0Width = entityWidth;
        // Third pass: walking back from the cap, the farthest non-on-top node reachable along a
        // clear straight line becomes the current node, skipping those in between.
        for (int index = maxIndex - 1; index >= currentPath.GetIndex(); --index)
        {
            PathNode tmpNode = currentPath.GetNodeAt(index);
            Vector3 v2XZ = tmpNode.GetWorldPosition(entity);
            if (!tmpNode.IsOnTop && IsDirectPathClear(tmpPos, v2XZ, v0Width, entityHeight, entityWidth))
            {
                currentPath.SetIndex(index);
                break;
            }
        }

        // Skips an on-top node while the entity is airborne and pressed against something
        // sideways.
        if (currentPath.GetIndex() < currentPath.GetCount() && currentPath.currentNode.IsOnTop && (!entity.onGround && entity.isCollidedHorizontally))
        {
            currentPath.SetIndex(currentPath.GetIndex() + 1);
        }

        // updating stuck checker
        if (totalTicks - ticksAtLastPos <= 100)
            return;
        // Once more than 100 ticks have passed, a move of under 1.5 units (1.5² = 2.25) since the
        // last check drops the path; the window restarts either way.
        if ((lastPosCheck - tmpPos).sqrMagnitude < 2.25)
            ClearPath();
        ticksAtLastPos = totalTicks;
        lastPosCheck = tmpPos;
    }

    public bool IsPathDone()
    {
        return currentPath == null || currentPath.IsAtEnd();
    }

    /// <summary>
    /// Also waits while PathFinderThread is still calculating a path for this entity id.
    /// </summary>
    public bool IsReadyForNewPath()
    {
        return IsPathDone() && !PathFinderThread.Instance.IsCalculatingPath(entity.entityId);
    }

    public void ClearPath()
    {
        currentPath = null;
    }

    private Vector3 GetEntityPosition()
    {
        return new Vector3(entity.position.x, GetPathableYPos(), entity.position.z);
    }

    /// <summary>
    /// Out of water, or when canDrown is false, rounds the box bottom, so 4.6 gives 5 and 4.4 gives
    /// 4. Otherwise scans upward for the first non-liquid block within 16 blocks above and falls
    /// back to the box bottom if there is none.
    /// </summary>
    private int GetPathableYPos()
    {
        if (!entity.IsInWater() || !canDrown)
        {
            return (int) (entity.boundingBox.min.y + 0.5);
        }
        int y = (int) entity.boundingBox.min.y;
        int type = world.GetBlock(GameUtils.Floor(entity.position.x), y, GameUtils.Floor(entity.position.z)).type;
        int steps = 0;
        while (Block.Blocks[type].Material.IsLiquid)
        {
            y++;
            type = world.GetBlock(GameUtils.Floor(entity.position.x), y, GameUtils.Floor(entity.position.z)).type;
            if (++steps > 16)
            {
                return (int) entity.boundingBox.min.y;
            }
        }

        return y;
    }

    private bool CanNavigate()
    {
        return entity.onGround || entity.Climbing || (canDrown && IsInLiquid());
    }

    private bool IsInLiquid()
    {
        return entity.IsInWater() || entity.IsInOtherLiquid();
    }

    /// <summary>
    /// Does nothing when the block at the entity's feet can see the sky. Otherwise cuts at the
    /// first node open to the sky: a sky node at index 3 calls SetCount(2), so the node before it
    /// goes too.
    /// </summary>
    private void RemoveSkyVisibleNodes()
    {
        if (world.CanBlockSeeTheSky(GameUtils.Floor(entity.position.x), (int)(entity.boundingBox.min.y + 0.5), GameUtils.Floor(entity.position.z)))
        {
            return;
        }
        for (int index = 0; index < currentPath.GetCount(); ++index)
        {
            PathNode tmpNode = currentPath.GetNodeAt(index);

            if (world.CanBlockSeeTheSky(tmpNode.X, tmpNode.Y, tmpNode.Z))
            {
                currentPath.SetCount(index - 1);
                break;
            }
        }
    }

    /// <summary>
    /// Walks the XZ cells from start to target one boundary crossing at a time, all at the fixed
    /// height start.y; the start cell gets a footprint two blocks wider and a face-only test.
    /// Targets under 1e-4 units away horizontally count as not clear.
    /// </summary>
    private bool IsDirectPathClear(
        Vector3 start,
        Vector3 target,
        int sizeX,
        int sizeY,
        int sizeZ)
    {
        int ix = GameUtils.Floor(start.x);
        int iz = GameUtils.Floor(start.z);
        double deltaX = target.x - start.x;
        double deltaZ = target.z - start.z;
        double distXZ = deltaX * deltaX + deltaZ * deltaZ;
        if (distXZ < 1e-08)
        {
            return false;
        }
        double invDist = 1.0 / Math.Sqrt(distXZ);
        deltaX *= invDist;
        deltaZ *= invDist;
        sizeX += 2;
        sizeZ += 2;

        if (!IsSafeToStandAt(ix, (int) start.y, iz, sizeX, sizeY, sizeZ, start, deltaX, deltaZ, true))
        {
            return false;
        }

        sizeX -= 2;
        sizeZ -= 2;
        // Ray length to cross one cell on each axis; when deltaX is 0, stepX and nextX both become
        // positive infinity because distX is then in (0,1], so only Z steps are taken.
        double stepX = 1.0 / Math.Abs(deltaX);
        double stepZ = 1.0 / Math.Abs(deltaZ);
        double distX = (double) ix - start.x;
        double distZ = (double) iz - start.z;
        if (deltaX >= 0.0)
        {
            ++distX;
        }

        if (deltaZ >= 0.0)
        {
            ++distZ;
        }

        double nextX = distX / deltaX;
        double nextZ = distZ / deltaZ;
        int dirX = deltaX >= 0.0 ? 1 : -1;
        int dirZ = deltaZ >= 0.0 ? 1 : -1;
        int targetX = GameUtils.Floor(target.x);
        int targetZ = GameUtils.Floor(target.z);
        int remainingX = targetX - ix;
        int remainingZ = targetZ - iz;

        // From (0.5, y, 0.5) to (2.5, y, 0.5) this steps X twice and checks cells 1 and 2.
        while (remainingX * dirX > 0 || remainingZ * dirZ > 0)
        {
            if (nextX < nextZ)
            {
                nextX += stepX;
                ix += dirX;
                remainingX = targetX - ix;
            }
            else
            {
                nextZ += stepZ;
                iz += dirZ;
                remainingZ = targetZ - iz;
            }

            if (!IsSafeToStandAt(ix, (int) start.y, iz, sizeX, sizeY, sizeZ, start, deltaX, deltaZ, false))
            {
                return false;
            }
        }
        return true;
    }


    private bool IsSafeToStandAt(
        int x,
        int y,
        int z,
        int sizeX,
        int sizeY,
        int sizeZ,
        Vector3 origin,
        double dirX,
        double dirZ,
        bool checkFacesOnly)
    {
        // Centres the footprint on the cell: sizeX 3 covers x-1 to x+1, and sizeX 2 covers x-1 and
        // x.
        int startX = x - sizeX / 2;
        int startZ = z - sizeZ / 2;
        if (!IsPositionClear(startX, y, startZ, sizeX, sizeY, sizeZ, origin, dirX, dirZ, checkFacesOnly))
            return false;
        for (int index1 = startX; index1 < startX + sizeX; ++index1)
        {
            for (int index2 = startZ; index2 < startZ + sizeZ; ++index2)
            {
                double offsetX = index1 + 0.5 - origin.x;
                double offsetZ = index2 + 0.5 - origin.z;
                // Only columns whose centre lies ahead of origin along the travel direction need a
                // block with type above 0 beneath them; a column without one fails.
                if (offsetX * dirX + offsetZ * dirZ < 0.0)
                    continue;
                int type = world.GetBlock(index1, y - 1, index2).type;
                if (type <= 0)
                    return false;
            }
        }

        return true;
    }

    private bool IsPositionClear(
        int x,
        int y,
        int z,
        int sizeX,
        int sizeY,
        int sizeZ,
        Vector3 origin,
        double dirX,
        double dirZ,
        bool checkFacesOnly)
    {
        // Picks the faces that meet the travel direction: positive X gives East, negative X West,
        // positive Z North, negative Z South; a zero component tests no face.
        BlockFace blockFace = BlockFace.None;
        BlockFace blockFaceZ = BlockFace.None;
        if (dirX > 0.0)
            blockFace = BlockFace.East;
        else if (dirX < 0.0)
            blockFace = BlockFace.West;
        if (dirZ > 0.0)
            blockFaceZ = BlockFace.North;
        else if (dirZ < 0.0)
            blockFaceZ = BlockFace.South;
        for (int index1 = x; index1 < x + sizeX; ++index1)
        {
            for (int index2 = y; index2 < y + sizeY; ++index2)
            {
                for (int index3 = z; index3 < z + sizeZ; ++index3)
                {
                    BlockValue blockValue = world.GetBlock(index1, index2, index3);
                    int type = blockValue.type;
                    Block blockClass = Block.Blocks[type];
                    if (type > 0)
                    {
                        // Blocks with type 0 or less are ignored. The widened start area fails
                        // only on blocks blocked on those faces; later cells skip blocks behind
                        // origin and fail on any blocked face, given the entity's position.
                        if (checkFacesOnly)
                        {
                            if (blockFace != BlockFace.None && 
                                blockClass.IsBlockedOnFace(blockValue, blockFace))
                                return false;
                            if (blockFaceZ != BlockFace.None && 
                                blockClass.IsBlockedOnFace(blockValue, blockFaceZ))
                                return false;
                        }
                        else
                        {
                            double offsetX = index1 + 0.5 - origin.x;
                            double offsetZ = index3 + 0.5 - origin.z;
                            if (offsetX * dirX + offsetZ * dirZ < 0.0)
                                continue;
                            if (blockClass.IsAnyFaceBlocked(new Vector3i(index1, index2, index3), blockValue,
                                entity.GetPosition()))
                                return false;
                        }
                    }
                }
            }
        }

        return true;
    }
    private NodeCursor CalculatePathToEntity(
        Entity2 srcEntity,
        Entity2 targetEntity,
        float maxLength,
        bool woodenDoorAllowed,
        bool movementBlocksAllowed,
        bool pathingInWater,
        bool entityCanDrown)
    {
        int _x = GameUtils.Floor(srcEntity.position.x);
        int num = GameUtils.Floor(srcEntity.position.y + 1.0);
        int _z = GameUtils.Floor(srcEntity.position.z);
        // The search region reaches maxLength + 16 blocks in each direction around the cell above
        // the entity: 36 for maxLength 20.
        int maxPathLength = (int)(maxLength + 16f);
        PathWorldRegion _inWorld = new PathWorldRegion(world, _x - maxPathLength, num - maxPathLength, _z - maxPathLength, _x + maxPathLength, num + maxPathLength, _z + maxPathLength);
        return new PathFinder(_inWorld, woodenDoorAllowed, movementBlocksAllowed, pathingInWater, entityCanDrown, srcEntity.bCanClimbLadders, srcEntity.bCanClimbVertical).Calculate(srcEntity, targetEntity, maxLength);
    }

    public NodeCursor CalculatePath(
        Entity2 _srcEntity,
        int _x,
        int _y,
        int _z,
        float _maxPathLength,
        bool _isWoddenDoorAllowed,
        bool _isMvmBlockAllowed,
        bool _isPathingInWater,
        bool _canEntityDrown)
    {

        var ix = GameUtils.Floor(_srcEntity.position.x);
        var iy = GameUtils.Floor(_srcEntity.position.y);
        var iz = GameUtils.Floor(_srcEntity.position.z);

        // The region half-size is the limit plus 8, so the 16-unit CalculatePathTowards search
        // gets 24.
        var mpl = (int)(_maxPathLength + 8f);

        var inWorld = new PathWorldRegion(this.world, ix - mpl, iy - mpl, iz - mpl, ix + mpl, iy + mpl,
            iz + mpl);

        return new PathFinder(inWorld, _isWoddenDoorAllowed, _isMvmBlockAllowed, _isPathingInWater,
                _canEntityDrown, _srcEntity.bCanClimbLadders, _srcEntity.bCanClimbVertical)
            .Calculate(_srcEntity, _x, _y, _z, _maxPathLength);
    }

}
