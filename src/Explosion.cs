/// <summary>
/// Works out what an explosion does to the blocks and entities around a point. ExplodeBlocks casts
/// rays outward from the point, and the rays lose power on solid blocks. It records each block it
/// touches in ChangedBlocks as a damaged or air copy keyed by packed coordinates, and calls
/// OnExploded on each block it destroys. DamageEntities finds colliders within entityRadius, kills
/// dropped items outright, and hurts living entities by a linear falloff with distance.
/// </summary>
public class Explosion {
    private const float StepSize = 0.5f;

    private World world;
    private UnityEngine.Vector3 position;
    private Vector3i blockPosition;
    private Entity entity;
    private int blockRadius;
    private int entityRadius;
    private int entityId;

    public System.Collections.Generic.Dictionary<long, BlockPosType> ChangedBlocks;

    public Explosion(World _world, UnityEngine.Vector3 _position, int _explBlockRadius, int _explEntityRadius, int _entityId) {
        position = _position;
        ChangedBlocks = new System.Collections.Generic.Dictionary<long, BlockPosType>();
        world = _world;
        entityId = _entityId;
        blockRadius = _explBlockRadius;
        entityRadius = _explEntityRadius;
        blockPosition = new Vector3i(GameUtils.Fastfloor(position.x), GameUtils.Fastfloor(position.y), GameUtils.Fastfloor(position.z));
    }

    /// <summary>
    /// Packs the low 20 bits of each coordinate, with x in bits 0-19, y in 20-39 and z in 40-59. A
    /// negative value such as -1 becomes 0xFFFFF, and coordinates exactly 1,048,576 apart share a
    /// key.
    /// </summary>
    private long GetKey(int x, int y, int z) {
        return (z & 1048575L) << 40 | (y & 1048575L) << 20 | x & 1048575L;
    }

    public void ExplodeBlocks() {
        // The centre cell is set to air without calling OnExploded, and the check further down
        // skips any entry that is already air, so no ray damages the centre again.
        ChangedBlocks[GetKey(blockPosition.x, blockPosition.y, blockPosition.z)] = new BlockPosType(blockPosition.x, blockPosition.y, blockPosition.z, BlockValue.Air.rawData);
        for (int i = blockRadius, x = 0; x < i; x++) {
            for (int j = 0; j < i; j++) {
                for (int k = 0; k < i; k++) {
                    // Only cells on the faces of an i-by-i-by-i grid give ray directions; with
                    // blockRadius 4 that is 64 - 8 = 56 rays.
                    if (x != 0 && x != i - 1 && j != 0 && j != i - 1 && k != 0 && k != i - 1) {
                        continue;
                    }
                    // Each ray's power is random between 0.65 and 1.3 times blockRadius, so 2.6 to
                    // 5.2 for radius 4.
                    float num = blockRadius * 1.3f * UnityEngine.Random.Range(0.5f, 1f);
                    UnityEngine.Vector3 normalized = new UnityEngine.Vector3(x / (i - 1f) * 2f - 1f, j / (i - 1f) * 2f - 1f, k / (i - 1f) * 2f - 1f).normalized;
                    UnityEngine.Vector3 zero = position;
                    // Power drops by 0.5 for each half-unit step, so a power of 5.2 takes eleven
                    // steps, about 5.5 units, unless a destroyed block ends the ray first.
                    for (; num > 0f; num -= 0.5f) {
                        Vector3i vector3i = new Vector3i(GameUtils.Fastfloor(zero.x), GameUtils.Fastfloor(zero.y), GameUtils.Fastfloor(zero.z));
                        BlockValue block = world.GetBlock(vector3i);
                        if (block.type != 0 && !Block.Blocks[block.type].Material.IsNotSolid) {
                            int num2 = 0;
                            // A positive density both weakens the ray and sets the damage: power 3
                            // at density 0.5 becomes 1.5 and deals round(6) = 6. A density of zero
                            // or below deals BlockMaxDamage at once.
                            float num3 = Block.Blocks[block.type].GetDensity();
                            if (num3 > 0f) {
                                num *= 1f - num3;
                                num2 = (int)UnityEngine.Mathf.Round(num * 4f);
                            } else {
                                num2 = GameConstants.BlockMaxDamage;
                            }
                            if (num2 > 0) {
                                long key = GetKey(vector3i.x, vector3i.y, vector3i.z);
                                BlockPosType blockPosType = ((!ChangedBlocks.ContainsKey(key)) ? null : ChangedBlocks[key]);
                                if (blockPosType == null || blockPosType.blockValue.type != 0) {
                                    if (blockPosType == null) {
                                        blockPosType = new BlockPosType(vector3i, block.rawData);
                                        ChangedBlocks[key] = blockPosType;
                                    }
                                    // Damage adds to whatever the block already carried, so
                                    // several rays, or one ray on a pre-damaged block, can reach
                                    // the limit together.
                                    num2 += blockPosType.blockValue.damage;
                                    if (num2 >= GameConstants.BlockMaxDamage) {
                                        Block.Blocks[blockPosType.blockValue.type].OnExploded(world, vector3i, entityId);
                                        blockPosType.blockValue = BlockValue.Air;
                                        // Destroying a block uses up the ray's remaining power. A
                                        // block that is only damaged lets the ray go on with its
                                        // weakened power.
                                        num = 0f;
                                    } else {
                                        blockPosType.blockValue.damage = (byte)num2;
                                    }
                                }
                            }
                        }
                        zero += normalized * 0.5f;
                    }
                }
            }
        }
    }

    public void DamageEntities() {
        UnityEngine.Collider[] array = UnityEngine.Physics.OverlapSphere(position, (float)entityRadius, GameConstants.ExplosionLayerMask);
        foreach (UnityEngine.Collider collider in array) {
            UnityEngine.Transform transform = collider.transform;
            if (transform.tag.StartsWith("E_BP_")) {
                transform = WorldUtils.ResolveHitTransform(transform.tag, transform);
            }
            if (!transform.tag.StartsWith("E_") && !transform.CompareTag("Item")) {
                continue;
            }
            // Items are marked dead after OnDamagedByExplosion, whatever their distance inside the
            // sphere.
            if (transform.CompareTag("Item")) {
                EntityItem component = transform.GetComponent<EntityItem>();
                if (component != null && !component.IsDead) {
                    component.OnDamagedByExplosion();
                    component.SetDead();
                }
                continue;
            }
            Entity2 component2 = transform.GetComponent<Entity2>();
            if (component2 != null && !component2.IsDead) {
                bool flag = false;
                float num = 0f;
                // The belly is checked first, then the head; a point within one unit of the
                // explosion counts as hit at that distance, with no raycast.
                UnityEngine.Vector3 vector = component2.getBellyPosition() - position;
                flag = vector.sqrMagnitude < 1f;
                if (flag) {
                    num = vector.magnitude;
                }
                UnityEngine.Vector3 vector2 = component2.getHeadPosition() - position;
                if (!flag) {
                    flag = vector2.sqrMagnitude < 1f;
                    if (flag) {
                        num = vector2.magnitude;
                    }
                }
                if (!flag) {
                    // Clears the block at the explosion point in the world, without a light update
                    // or notification. It then raycasts up to 50 units toward the belly, and
                    // toward the head if that ray missed or hit a tag not starting with "E_".
                    world.SetBlock(World.WorldToBlockPos(position), BlockValue.Air, _updateLight: false, _bNotify: false);
                    flag = Voxel.Raycast(world, position, vector, 50f);
                    if (!flag || !Voxel.voxelRayHitInfo.tag.StartsWith("E_")) {
                        flag = Voxel.Raycast(world, position, vector2, 50f);
                    }
                    UnityEngine.Transform transform2 = Voxel.voxelRayHitInfo.transform;
                    if (transform2 != null && Voxel.voxelRayHitInfo.tag.StartsWith("E_BP_")) {
                        transform2 = WorldUtils.ResolveHitTransform(Voxel.voxelRayHitInfo.tag, transform2);
                    }
                    // The ray counts only when its resolved hit transform is this collider's
                    // transform; the distance is then measured to the hit point.
                    if (flag && transform2 != null && transform2 == transform) {
                        num = (position - Voxel.voxelRayHitInfo.point).magnitude;
                    } else {
                        flag = false;
                    }
                }
                if (flag) {
                    // Linear falloff: radius 5 at distance 2 gives 20 * 5 * 0.6 = 60, and at or
                    // beyond the radius the damage is zero.
                    float num2 = GameUtils.Max(20f * (float)entityRadius * (1f - num / (float)entityRadius), 0f);
                    if (num2 > 0f && transform.tag.StartsWith("E_")) {
                        vector2 = vector2.normalized;
                        component2.DamageEntity((DamageSource)new DamageInfo(EnumDamageSourceType.Explosion, entityId, vector2, null, UnityEngine.Vector3.zero, UnityEngine.Vector2.zero), (int)num2, _isCriticalHit: false);
                    }
                }
            }
        }
    }
}
