/*
 * Runs a living entity's state and its per-tick behaviour. OnAddedToWorld must run first: it
 * builds the navigator and the move and jump helpers, reads the entity class's properties and
 * loads its AI tasks. After that, each OnUpdateEntity ages the timers and runs the target tasks,
 * the action tasks, navigation and the helpers through updateLiving. It then applies jumping,
 * moves the entity with Travel (push, collision in moveEntity, friction), and sets climbing and
 * gravity. Hits flow from DamageEntity to SetRevengeTarget and then OnEntityDeath, which credits
 * the killer through AddScore. moveEntity clips the bounding box against solid block boxes one
 * axis at a time and may step up onto a ledge.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An entity that acts: players and creatures. It has health, a target and a revenge target, and
/// each tick runs its targeting and action tasks, follows its path and moves by its motion.
/// </summary>
public class Entity2 : Entity
{
    public Inventory inventory = new Inventory();
    public Bag bag = new Bag();
    public bool isEntityInvulnerable;
    public bool godMode;

    /// <summary>
    /// Starts at DefaultHealth; OnAddedToWorld replaces it and maxHealth with the class's
    /// MaxHealth.
    /// </summary>
    public int Health = DefaultHealth;
    public int maxHealth = DefaultHealth;
    public int factionId;
    public string EntityName = string.Empty;
    public int Score, KilledZombies, KilledPlayers, Died;
    /// <summary>
    /// Set to 10 by each hit that takes effect and lowered by one on each living tick in
    /// updateLiving.
    /// </summary>
    public int hasBeenAttackedTime;
    public bool SpecialAttack2;

    // The state a player's stats packet carries.
    public bool RightArmAnimationAttack, RightArmAnimationUse, JetpackActive, JetpackWearing, ParachuteWearing;
    public bool ApproachingEnemy, AimingGun, MovementRunning, Crouching, Spawned, SpecialAttack, Raging;
    public int Credit, TeamNumber, CauseOfDeath;
    public bool bPlayerStatsChanged;
    public int pingToServer;
    public EntitySpawnPoints SpawnPoints = new EntitySpawnPoints();
    /// <summary>
    /// A dead entity that is not a player is removed once it has been dead this many ticks;
    /// SetKillTimeout changes the value.
    /// </summary>
    public int timeStayAfterDeath = 100;

    /// <summary>
    /// The highest ledge moveEntity steps onto; solidBoxes also widens its block sweep by it so the
    /// raised step box finds its blocks.
    /// </summary>
    public float stepHeight = 0.6f;
    public float headYaw;
    public bool bCanClimbLadders = true;
    public bool bCanClimbVertical;
    public bool Jumping;
    public bool Climbing;
    public bool isCollidedHorizontally;
    public float attackPitchOffset;
    public float moveForward, moveStrafe;
    public float speedWander = 0.3f, speedApproach = 0.5f, speedApproachNight = 0.8f, speedPanic = 0.8f;
    public IAvatarController avatarController;
    public Dictionary<string, Transform> bodyParts = new Dictionary<string, Transform>();

    /// <summary>
    /// A ref alias of rotationYaw: writing through it changes the heading used by the movement
    /// math, but unlike SetRotation it leaves the transform alone.
    /// </summary>
    public ref float yaw => ref rotationYaw;

    public bool IsCollidedHorizontally
    {
        get
        {
            return isCollidedHorizontally;
        }
    }

    protected AITaskScheduler targetTasks = new AITaskScheduler();
    protected AITaskScheduler tasks = new AITaskScheduler();
    private PathNavigator navigator;
    private EntityMoveHelper moveHelper;
    private EntityJumpHelper jumpHelper;
    private System.Random rand = new System.Random();

    /// <summary>
    /// Cleared in updateLiving once the target is no longer alive; attackTargetTime only counts
    /// down there.
    /// </summary>
    private Entity2 attackTarget;
    private int attackTargetTime;
    private Entity2 revengeTarget;
    /// <summary>
    /// Counts 100 living ticks from SetRevengeTarget; reaching 0 drops revengeTarget.
    /// </summary>
    private int revengeTimer;
    /// <summary>
    /// The whole view cone, so the default 120 accepts points up to 60 degrees either side of the
    /// heading.
    /// </summary>
    private float maxViewAngle = 120f;
    private Vector3 lookPosition;
    private Vector3 noisySpot;
    /// <summary>
    /// Reset to 0 on any tick with a player within 64 of the entity, otherwise raised by one.
    /// </summary>
    private int ticksNoPlayerAdjacent;
    private BlockPosition homePosition;
    /// <summary>
    /// Below zero means no home area: HasHomeArea is false and IsWithinHomeDistance accepts every
    /// position.
    /// </summary>
    private int maxHomeDistance = -1;
    private int deathTicks;
    /// <summary>
    /// Ticks left before another attack press is allowed; Attack sets it and updateLiving counts it
    /// down.
    /// </summary>
    private int attackTimeout;

    public Vector3 getHeadPosition()
    {
        // With the default height of 1.8, the head sits 1.62 above the feet.
        return position + new Vector3(0f, height * 0.9f, 0f);
    }

    public Vector3 getBellyPosition()
    {
        return position + new Vector3(0f, height * 0.5f, 0f);
    }

    public float BlockStepsInputX;
    public float BlockStepsInputY;

    public float GetEyeHeight()
    {
        return height * 0.9f;
    }

    /// <summary>
    /// Joined to its world: takes size, health, speeds and held item from its entity class and
    /// the tasks that class names (targeting tasks go to the target scheduler).
    /// </summary>
    public virtual void OnAddedToWorld()
    {
        inventory.entity = this;
        // The navigator and helpers are created before the class lookup, so they exist even for an
        // entity whose class is unknown.
        navigator = new PathNavigator(this, world, 32f);
        moveHelper = new EntityMoveHelper(this);
        jumpHelper = new EntityJumpHelper(this);
        EntityClass ec;
        // With an unknown class the defaults stay and no AI tasks are added.
        if (!EntityClass.list.TryGetValue(entityClass, out ec))
            return;
        DynamicProperties p = ec.Properties;
        readProperty(p, "Width", ref width);
        readProperty(p, "Height", ref height);
        // The footprint is square: depth always follows width.
        depth = width;
        readProperty(p, "StepHeight", ref stepHeight);
        readProperty(p, "SpeedWander", ref speedWander);
        readProperty(p, "SpeedApproach", ref speedApproach);
        readProperty(p, "SpeedApproachNight", ref speedApproachNight);
        readProperty(p, "SpeedPanic", ref speedPanic);
        // MaxHealth is parsed through a float and truncated, so "150.7" gives 150, and the entity
        // starts at full health.
        float f = maxHealth;
        readProperty(p, "MaxHealth", ref f);
        Health = maxHealth = (int)f;
        f = factionId;
        readProperty(p, "Faction", ref f);
        factionId = (int)f;
        // Puts one of the named item in inventory slot 0, the held slot.
        if (p.Values.ContainsKey("HandItem"))
            inventory.SetSlot(0, new ItemStack(ItemClass.GetItem(p.Values["HandItem"]), 1));
        if (p.Values.ContainsKey("ClimbVertical"))
            bCanClimbVertical = p.Values["ClimbVertical"] == "true";
        if (EntityName.Length == 0)
            EntityName = ec.entityClassName;
        // Rebuilds the bounding box with the width and height just read; otherwise the box would
        // keep the default size until the next move.
        SetPosition(position);
        TypeLookupTable lookup = new TypeLookupTable();
        foreach (EntityClass.AITaskEntry entry in ec.AITasks)
        {
            // Tasks are built by name; an unknown name throws and stops the setup, so later tasks
            // are not added.
            AITask task = (AITask)lookup.CreateInstance(entry.name);
            if (task == null)
                throw new System.Exception("Unknown AI task '" + entry.name + "' in entity class " + ec.entityClassName);
            task.SetOwner(this);
            // SetOwner comes first, so the task already knows its entity when it receives param1
            // as a message and param2 as a notice.
            if (!string.IsNullOrEmpty(entry.param1))
                task.OnReceiveMessage(entry.param1);
            if (!string.IsNullOrEmpty(entry.param2))
                task.OnReceiveNotice(entry.param2);
            (task is TargetTaskBase ? targetTasks : tasks).AddTask(entry.priority, task);
        }
    }

    /// <summary>
    /// Parsed with the invariant culture, so "0.5" reads the same in every locale. A missing name
    /// leaves the value as it was, but a present value that fails to parse sets it to 0, since
    /// TryParse writes 0 on failure.
    /// </summary>
    internal static void readProperty(DynamicProperties _p, string _name, ref float _value)
    {
        if (_p.Values.ContainsKey(_name))
            float.TryParse(_p.Values[_name], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out _value);
    }

    public PathNavigator GetNavigator()
    {
        return navigator;
    }

    public EntityMoveHelper GetMoveHelper()
    {
        return moveHelper;
    }

    public EntityJumpHelper GetJumpHelper()
    {
        return jumpHelper;
    }

    public System.Random GetRandom()
    {
        return rand;
    }

    public bool IsAlive()
    {
        // Both flags count: a zero-health entity not yet marked dead is still not alive.
        return !IsDead && Health > 0;
    }

    public int GetMaxHealth()
    {
        return maxHealth;
    }

    public Entity2 GetAttackTarget()
    {
        return attackTarget;
    }

    /// <summary>
    /// The entity to attack, held for at least _ticks ticks (null drops it).
    /// </summary>
    public void SetAttackTarget(Entity2 _target, int _ticks)
    {
        attackTarget = _target;
        attackTargetTime = _ticks;
    }

    public Entity2 GetRevengeTarget()
    {
        return revengeTarget;
    }

    public void SetRevengeTarget(Entity2 _attacker)
    {
        revengeTarget = _attacker;
        // A null attacker clears the timer, so the revenge target never expires on its own.
        revengeTimer = _attacker != null ? 100 : 0;
    }

    public float GetMaxViewAngle()
    {
        return maxViewAngle;
    }

    public void SetMaxViewAngle(float _angle)
    {
        maxViewAngle = _angle;
    }

    public virtual bool IsAttackValid()
    {
        return IsAlive();
    }

    /// <summary>
    /// The heading (0 is +z, 90 is +x) that faces the entity.
    /// </summary>
    public float YawForTarget(Entity _target)
    {
        return YawForTarget(_target.position);
    }

    public float YawForTarget(Vector3 _pos)
    {
        // Atan2 of the x and z offsets: a target at +x gives 90, one at dx=1, dz=1 gives 45, one
        // straight behind at -z gives 180.
        return Mathf.Atan2(_pos.x - position.x, _pos.z - position.z) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// The point lies within half the view angle of the heading.
    /// </summary>
    public bool IsInFrontOfMe(Vector3 _pos)
    {
        // DeltaAngle gives the signed difference in -180..180. With heading 0 and a 120 cone, a
        // point at yaw 50 passes and one at yaw 70 fails.
        return Mathf.Abs(Mathf.DeltaAngle(rotationYaw, YawForTarget(_pos))) <= maxViewAngle / 2f;
    }

    /// <summary>
    /// In the view cone and no solid block between the eyes and the other's head.
    /// </summary>
    public bool CanSee(Entity _other)
    {
        // Other Entity2s are aimed at the head, plain entities at their feet.
        Vector3 to = _other is Entity2 ? ((Entity2)_other).getHeadPosition() : _other.position;
        if (!IsInFrontOfMe(to))
            return false;
        Vector3 from = getHeadPosition();
        float dist = Vector3.Distance(from, to);
        // The ray is sampled four times per block of distance, endpoints excluded: at distance 2.5
        // there are 10 steps, checking samples 1 to 9. Within 0.25 nothing is checked.
        int steps = Mathf.CeilToInt(dist * 4f);
        for (int i = 1; i < steps; i++)
        {
            Vector3 p = Vector3.Lerp(from, to, (float)i / steps);
            BlockValue bv = world.GetBlock(GameUtils.Floor(p.x), GameUtils.Floor(p.y), GameUtils.Floor(p.z));
            // Blocks that block no face, such as an open door, are seen through.
            if (bv.type != 0 && Block.Blocks[bv.type].IsBlockedOnFace(bv, (BlockFace)Block.NoFace))
                return false;
        }
        return true;
    }

    public Vector3i GetBlockPosition()
    {
        return World.WorldToBlockPos(position);
    }

    public void SetLookPosition(Vector3 _pos)
    {
        lookPosition = _pos;
        if (avatarController != null)
            avatarController.SetLookPosition(_pos);
    }

    public Vector3 GetLookPosition()
    {
        return lookPosition;
    }

    public virtual Vector3 GetLookVector()
    {
        // Built from pitch and yaw like the transform rotation, so it matches the direction the
        // entity faces.
        return Quaternion.Euler(rotationPitch, rotationYaw, 0f) * Vector3.forward;
    }

    /// <summary>
    /// Turns toward the entity by at most the given degrees.
    /// </summary>
    public void FaceTowards(Entity _target, float _maxYaw, float _maxPitch)
    {
        Vector3 p = _target is Entity2 ? ((Entity2)_target).getHeadPosition() : _target.position;
        FaceTowards(p.x, p.y, p.z, _maxYaw, _maxPitch);
    }

    public void FaceTowards(float _x, float _y, float _z, float _maxYaw, float _maxPitch)
    {
        Vector3 d = new Vector3(_x, _y, _z) - getHeadPosition();
        // A target above the head gives negative pitch, which in Unity's Euler x tilts the view
        // up.
        float pitch = -Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg;
        // Each call turns at most _maxYaw and _maxPitch degrees, so repeated calls close in over
        // several ticks.
        SetRotation(rotationYaw + Mathf.Clamp(Mathf.DeltaAngle(rotationYaw, YawForTarget(new Vector3(_x, _y, _z))), -_maxYaw, _maxYaw), rotationPitch + Mathf.Clamp(pitch - rotationPitch, -_maxPitch, _maxPitch));
    }

    /// <summary>
    /// Turns toward the heading: _rate 0.2 or more turns at once, less turns that share of five.
    /// </summary>
    public void SeekYaw(float _yaw, float _rate, bool _bInstant)
    {
        float d = Mathf.DeltaAngle(rotationYaw, _yaw);
        // The rate is multiplied by 5 and clamped to 0..1: with a 50 degree gap, rate 0.1 turns 25
        // degrees, and rate 0.2 or more turns all 50.
        float step = _bInstant ? d : d * Mathf.Clamp01(_rate * 5f);
        SetRotation(rotationYaw + step, rotationPitch);
    }

    public void SetMoveForward(float _f)
    {
        moveForward = _f;
    }

    /// <summary>
    /// Walks at the speed (toward a node on top of a climb too: the climb comes from pressing
    /// against it).
    /// </summary>
    public void SetMoveSpeed(float _speed, bool _bOnTop)
    {
        moveForward = _speed;
    }

    public void SetPosXZ(float _x, float _z)
    {
        SetPosition(new Vector3(_x, position.y, _z));
    }

    public bool CanEntityJump()
    {
        // Water counts as footing, so an entity can jump while swimming.
        return onGround || IsInWater();
    }

    public virtual float GetWanderSpeed()
    {
        return speedWander;
    }

    public virtual float GetApproachSpeed()
    {
        return speedApproach;
    }

    public virtual float GetPanicSpeed()
    {
        return speedPanic;
    }

    public int GetTicksNoPlayerAdjacent()
    {
        return ticksNoPlayerAdjacent;
    }

    public Vector3 GetNoisySpot()
    {
        return noisySpot;
    }

    public override void OnNoiseNearby(Vector3 _pos, NoiseManager.Noise _noise)
    {
        noisySpot = _pos;
    }

    public BlockPosition GetHomePosition()
    {
        return homePosition;
    }

    public int GetMaximumHomeDistance()
    {
        return maxHomeDistance;
    }

    public bool HasHomeArea()
    {
        return maxHomeDistance >= 0;
    }

    public bool IsWithinHomeDistance(int _x, int _y, int _z)
    {
        // Squared distances are compared: with maxHomeDistance 10, a block is inside when its
        // squared distance is under 100.
        return maxHomeDistance < 0 || homePosition.DistanceSquaredTo(_x, _y, _z) < (float)maxHomeDistance * maxHomeDistance;
    }

    public bool IsWithinHomeDistanceCurrentPosition()
    {
        Vector3i p = GetBlockPosition();
        return IsWithinHomeDistance(p.x, p.y, p.z);
    }

    private Block2 materialAt(float _dy)
    {
        // Samples the single block under the feet' x and z at the given height above the feet.
        BlockValue bv = world.GetBlock(GameUtils.Floor(position.x), GameUtils.Floor(position.y + _dy), GameUtils.Floor(position.z));
        return Block.Blocks[bv.type].Material;
    }

    public bool IsInWater()
    {
        Block2 m = materialAt(0.4f);
        // Any liquid other than lava counts as water.
        return m != null && m.IsLiquid && m != Block2.Lava;
    }

    public bool IsInLava()
    {
        Block2 m = materialAt(0.4f);
        return m != null && m.IsLiquid && m == Block2.Lava;
    }

    public bool IsInOtherLiquid()
    {
        return IsInLava();
    }

    public int GetAttackTimeoutTicks()
    {
        ItemAction action = inventory.holdingItem.AttackAction;
        // The action's delay in seconds times ticks per second, never below 1 tick. With no attack
        // action it is one second's worth of ticks.
        return action != null ? Mathf.Max(1, (int)(action.Delay * GameConstants.TicksPerSecond)) : GameConstants.TicksPerSecond;
    }

    /// <summary>
    /// The living entity within reach of the held item in the looking direction, if any.
    /// </summary>
    public Entity2 GetTargetIfAttackedNow()
    {
        ItemAction action = inventory.holdingItem.AttackAction;
        // With no attack action, 1.5 blocks of reach.
        float range = action != null ? action.Range : 1.5f;
        Entity2 best = null;
        float bestSq = range * range;
        // Candidates come from the box widened by the range; the true distance and a 60 degree
        // cone then filter them. Shrinking bestSq keeps the nearest.
        foreach (Entity e in world.GetEntitiesInBounds(typeof(Entity2), BoundsUtil.Expand(boundingBox, range, range, range)))
        {
            Entity2 other = (Entity2)e;
            float sq = GetDistanceSq(other);
            if (other != this && other.IsAlive() && sq <= bestSq && Mathf.Abs(Mathf.DeltaAngle(rotationYaw, YawForTarget(other))) <= 60f)
            {
                best = other;
                bestSq = sq;
            }
        }
        return best;
    }

    /// <summary>
    /// Swings the held item: pressed then released; true when the swing went out.
    /// </summary>
    public bool Attack(bool _bReleased)
    {
        ItemAction action = inventory.holdingItem.AttackAction;
        // A press is refused while the timeout runs; a release always passes to the action so a
        // started swing can finish.
        if (action == null || (!_bReleased && attackTimeout > 0))
            return false;
        if (!_bReleased)
            attackTimeout = GetAttackTimeoutTicks();
        action.ExecuteAction(inventory.holdingItemData.attackActionData, _bReleased);
        return true;
    }

    public bool Use(bool _bReleased)
    {
        ItemAction action = inventory.holdingItem.UseAction;
        if (action == null)
            return false;
        action.ExecuteAction(inventory.holdingItemData.useActionData, _bReleased);
        return true;
    }

    /// <summary>
    /// Takes the hit: the attacker becomes the revenge target; at no health the entity dies and
    /// the killer scores.
    /// </summary>
    public override bool DamageEntity(DamageSource _damageSource, int _strength, bool _isCriticalHit)
    {
        // Invulnerable, god-mode or already dead entities ignore the hit and report false.
        if (isEntityInvulnerable || godMode || !IsAlive())
            return false;
        Health -= _strength;
        hasBeenAttackedTime = 10;
        // The attacker is whatever Entity2 the world holds under the source's id; hitting oneself
        // sets no revenge.
        Entity2 attacker = world != null ? world.GetEntity(_damageSource.GetEntityId()) as Entity2 : null;
        if (attacker != null && attacker != this)
            SetRevengeTarget(attacker);
        if (Health <= 0)
        {
            // Overkill is clamped so health never goes below 0.
            Health = 0;
            OnEntityDeath(attacker);
        }
        return true;
    }

    /// <summary>
    /// Dies: the killer counts a kill and scores, this entity counts a death; it stays for
    /// timeStayAfterDeath ticks.
    /// </summary>
    public virtual void OnEntityDeath(Entity2 _killer)
    {
        IsDead = true;
        Died++;
        // A dead player counts as a player kill for the killer, any other entity as a zombie kill.
        if (_killer != null)
            _killer.AddScore(0, this is EntityPlayer ? 0 : 1, this is EntityPlayer ? 1 : 0, 0);
        // Starts the stay-after-death countdown that OnUpdateEntity checks.
        deathTicks = 0;
    }

    /// <summary>
    /// Counts kills; each kill scores a point on top of _score.
    /// </summary>
    public void AddScore(int _score, int _zombieKills, int _playerKills, int _otherTeamNumber)
    {
        KilledZombies += _zombieKills;
        KilledPlayers += _playerKills;
        // AddScore(5, 1, 0, 0) raises Score by 6: the given 5 plus one per kill.
        Score += _score + _zombieKills + _playerKills;
    }

    /// <summary>
    /// A dead entity that a packet reports alive lives again.
    /// </summary>
    public void SetAlive()
    {
        // Health is not restored here; only the dead flag and the avatar change.
        IsDead = false;
        if (avatarController != null)
            avatarController.SetAlive();
    }

    /// <summary>
    /// Dies at once (kills itself).
    /// </summary>
    public void Kill()
    {
        if (IsAlive())
        {
            Health = 0;
            // No killer is passed, so nobody scores from the death.
            OnEntityDeath(null);
        }
    }

    public void SetKillTimeout(int _ticks)
    {
        timeStayAfterDeath = _ticks;
    }

    public override void OnUpdateEntity()
    {
        base.OnUpdateEntity();
        // Remote entities not driven here only get the base lerp toward network positions, with no
        // AI or physics.
        if (world == null || (isEntityRemote && !isDrivenHere()))
            return;
        if (IsDead)
        {
            // The counter is compared before it rises: with 100 the entity is removed on its 101st
            // dead tick. Players stay.
            if (deathTicks++ >= timeStayAfterDeath && !(this is EntityPlayer))
            {
                world.RemoveEntity(entityId);
                return;
            }
        }
        else
        {
            updateLiving();
        }
        // In water or lava a held jump rises 0.04 per tick; on the ground it launches at 0.42.
        if (Jumping && !IsDead)
        {
            if (IsInWater() || IsInLava())
                motion.y += 0.04f;
            else if (onGround)
                motion.y = 0.42f;
        }
        // Runs for dead entities too, so a body keeps sliding with its remaining motion under
        // friction.
        Travel(moveStrafe, moveForward);
        // Climbing starts when the entity presses against a wall it may climb and ends only once
        // it is on the ground.
        if (isCollidedHorizontally && (bCanClimbVertical || (bCanClimbLadders && touchesLadder())))
            Climbing = true;
        else if (onGround)
            Climbing = false;
        if (!IsDead)
        {
            // Applied after the move, so it shapes next tick's motion. In open air, from rest vy
            // goes to -0.0784, then to about -0.155, tending toward -3.92.
            if (IsInWater() || IsInLava())
                motion.y -= 0.02f;
            else if (Climbing && isCollidedHorizontally)
                motion.y = 0.2f;
            else
                motion.y = (motion.y - 0.08f) * 0.98f;
        }
    }

    /// <summary>
    /// Moved by this machine although marked remote (the local player, whose controller marks it
    /// so at its spawn).
    /// </summary>
    protected virtual bool isDrivenHere()
    {
        return false;
    }

    private void updateLiving()
    {
        // All of these timers run only while the entity is alive.
        if (hasBeenAttackedTime > 0)
            hasBeenAttackedTime--;
        if (attackTargetTime > 0)
            attackTargetTime--;
        if (revengeTimer > 0 && --revengeTimer == 0)
            revengeTarget = null;
        if (attackTarget != null && !attackTarget.IsAlive())
            attackTarget = null;
        if (attackTimeout > 0)
            attackTimeout--;
        ticksNoPlayerAdjacent = world.GetClosestPlayer(this, 64f) != null ? 0 : ticksNoPlayerAdjacent + 1;
        // Client-controlled entities skip the AI, and so does an entity without a navigator, whose
        // OnAddedToWorld has not run.
        if (navigator == null || IsClientControlled())
            return;
        // Target tasks choose a target before the action tasks act on it; navigation and the
        // helpers run last, so what they set is in place before OnUpdateEntity applies the jump
        // and Travel this tick.
        targetTasks.UpdateTasks();
        tasks.UpdateTasks();
        navigator.UpdateNavigation();
        moveHelper.UpdateMovement();
        jumpHelper.ApplyJump();
    }

    /// <summary>
    /// The push of one tick's input along the heading; _factor scales it.
    /// </summary>
    public virtual void MoveWithFactor(float _mStrafe, float _mForward, float _factor)
    {
        float len = Mathf.Sqrt(_mStrafe * _mStrafe + _mForward * _mForward);
        // Input shorter than 0.01 gives no push at all.
        if (len < 0.01f)
            return;
        // Input is normalised only when longer than 1: (1, 1) is scaled down by 1.414, while (0.5,
        // 0) stays half strength. MoveSpeed relative to the default scales everything, so a block
        // that lowers MoveSpeed slows the push.
        len = _factor * (MoveSpeed / DefaultMoveSpeed) / Mathf.Max(1f, len);
        // Forward at yaw 0 pushes +z and at yaw 90 pushes +x, the same convention as YawForTarget.
        float s = Mathf.Sin(rotationYaw * Mathf.Deg2Rad), c = Mathf.Cos(rotationYaw * Mathf.Deg2Rad);
        motion.x += (_mStrafe * c + _mForward * s) * len;
        motion.z += (_mForward * c - _mStrafe * s) * len;
    }

    public void MoveRelative(float _mStrafe, float _mForward, float _factor)
    {
        MoveWithFactor(_mStrafe, _mForward, _factor);
    }

    /// <summary>
    /// One tick of movement by the input: a push on the ground or in the air, the move, then
    /// friction.
    /// </summary>
    public virtual void Travel(float _mStrafe, float _mForward)
    {
        // Ground input pushes five times harder than air input.
        MoveWithFactor(_mStrafe, _mForward, onGround ? 0.1f : 0.02f);
        moveEntity(motion);
        // Friction slows only horizontal motion. Walking forward on the ground settles where v =
        // 0.546(v + 0.1), about 0.12 per tick after friction.
        float friction = onGround ? 0.546f : 0.91f;
        motion.x *= friction;
        motion.z *= friction;
    }

    /// <summary>
    /// Moves by _move as far as solid blocks let the box go (y, then x, then z), stepping up to
    /// stepHeight onto what is in the way; sets onGround and isCollidedHorizontally.
    /// </summary>
    public void moveEntity(Vector3 _move)
    {
        Bounds bb = boundingBox;
        // The blocks are gathered once for the whole move and its possible step-up.
        List<Bounds> boxes = solidBoxes(bb, _move);
        // y is resolved first, then x, then z, each from the box already moved along the earlier
        // axes.
        float dy = clip(boxes, bb, 1, _move.y);
        bb.center += new Vector3(0f, dy, 0f);
        float dx = clip(boxes, bb, 0, _move.x);
        bb.center += new Vector3(dx, 0f, 0f);
        float dz = clip(boxes, bb, 2, _move.z);
        bb.center += new Vector3(0f, 0f, dz);
        // Landing is only detected when moving down and being stopped.
        bool groundHit = _move.y < 0f && dy != _move.y;
        bool blocked = dx != _move.x || dz != _move.z;
        // The step-up replays the move from the original box: rise up to stepHeight, move x and z,
        // then drop back down by as much as it rose.
        if (blocked && (onGround || groundHit) && stepHeight > 0f)
        {
            Bounds up = boundingBox;
            float sy = clip(boxes, up, 1, stepHeight);
            up.center += new Vector3(0f, sy, 0f);
            float sx = clip(boxes, up, 0, _move.x);
            up.center += new Vector3(sx, 0f, 0f);
            float sz = clip(boxes, up, 2, _move.z);
            up.center += new Vector3(0f, 0f, sz);
            up.center += new Vector3(0f, clip(boxes, up, 1, -sy), 0f);
            // The stepped path wins only if it gets farther horizontally; it then counts as
            // standing on ground.
            if (sx * sx + sz * sz > dx * dx + dz * dz)
            {
                bb = up;
                dx = sx;
                dz = sz;
                groundHit = true;
            }
        }
        // A clipped axis zeroes that motion component, so landing ends a fall and a wall stops the
        // push into it.
        isCollidedHorizontally = dx != _move.x || dz != _move.z;
        onGround = groundHit;
        if (dy != _move.y)
            motion.y = 0f;
        if (dx != _move.x)
            motion.x = 0f;
        if (dz != _move.z)
            motion.z = 0f;
        // The box's bottom centre becomes the feet position, matching how SetPosition rebuilds the
        // box.
        SetPosition(new Vector3(bb.center.x, bb.min.y, bb.center.z));
        // Runs after SetPosition so the blocks are checked against the new box.
        touchBlocks(groundHit);
    }

    /// <summary>
    /// y -1 stands for no block stood on.
    /// </summary>
    private Vector3i lastStoodOn = new Vector3i(0, -1, 0);

    /// <summary>
    /// The blocks the box is in learn that the entity is inside (damage, webs); the block it lands
    /// or steps on, that it stands on it (pads, charges, farmland, weak ground).
    /// </summary>
    private void touchBlocks(bool _bOnGround)
    {
        // Reset before the inside blocks run, so a slowing block lowers MoveSpeed only for ticks
        // spent inside it.
        MoveSpeed = DefaultMoveSpeed;
        Bounds bb = boundingBox;
        // The -0.001 leaves out a block whose face the box only touches: a box ending at x 3.0
        // checks up to block 2.
        for (int x = GameUtils.Floor(bb.min.x); x <= GameUtils.Floor(bb.max.x - 0.001f); x++)
            for (int y = GameUtils.Floor(bb.min.y); y <= GameUtils.Floor(bb.max.y - 0.001f); y++)
                for (int z = GameUtils.Floor(bb.min.z); z <= GameUtils.Floor(bb.max.z - 0.001f); z++)
                {
                    BlockValue bv = world.GetBlock(x, y, z);
                    if (bv.type != 0)
                        Block.Blocks[bv.type].OnEntityInside(world, x, y, z, bv, this);
                }
        // The block found 0.01 below the feet's centre counts as stood on.
        Vector3i below = World.WorldToBlockPos(new Vector3(bb.center.x, bb.min.y - 0.01f, bb.center.z));
        BlockValue ground = world.GetBlock(below);
        // ApplyGravity fires once for each new block landed or stepped on; standing still does not
        // repeat it, and leaving the ground resets lastStoodOn so the next landing fires again.
        if (_bOnGround && !below.Equals(lastStoodOn) && ground.type != 0)
            Block.Blocks[ground.type].ApplyGravity(world, below.x, below.y, below.z, ground, this);
        lastStoodOn = _bOnGround ? below : new Vector3i(0, -1, 0);
    }

    /// <summary>
    /// A ladder (a block the path finder climbs) touches the box's sides.
    /// </summary>
    private bool touchesLadder()
    {
        Bounds bb = boundingBox;
        // Expand adds to the total size: 0.1 beyond each side horizontally, while trimming 0.05 at
        // top and bottom so floor and ceiling contact do not count.
        bb.Expand(new Vector3(0.2f, -0.1f, 0.2f));
        for (int x = GameUtils.Floor(bb.min.x); x <= GameUtils.Floor(bb.max.x); x++)
            for (int y = GameUtils.Floor(bb.min.y); y <= GameUtils.Floor(bb.max.y); y++)
                for (int z = GameUtils.Floor(bb.min.z); z <= GameUtils.Floor(bb.max.z); z++)
                {
                    BlockValue bv = world.GetBlock(x, y, z);
                    if (bv.type != 0 && Block.Blocks[bv.type].IsRandomlyTicked())
                        return true;
                }
        return false;
    }

    private List<Bounds> solidBoxes(Bounds _bb, Vector3 _move)
    {
        Bounds sweep = _bb;
        sweep.Encapsulate(_bb.min + _move);
        sweep.Encapsulate(_bb.max + _move);
        // The sweep covers the start and end boxes plus stepHeight + 0.05 on every side, enough
        // for the raised box of a step-up.
        sweep.Expand(2f * stepHeight + 0.1f);
        List<Bounds> list = new List<Bounds>();
        for (int x = GameUtils.Floor(sweep.min.x); x <= GameUtils.Floor(sweep.max.x); x++)
            for (int y = GameUtils.Floor(sweep.min.y); y <= GameUtils.Floor(sweep.max.y); y++)
                for (int z = GameUtils.Floor(sweep.min.z); z <= GameUtils.Floor(sweep.max.z); z++)
                {
                    BlockValue bv = world.GetBlock(x, y, z);
                    // An explosive blocks no path, but bears what steps onto it and so sets it off.
                    if (bv.type != 0 && !Block.Blocks[bv.type].Material.IsLiquid && (Block.Blocks[bv.type].IsBlockedOnFace(bv, (BlockFace)Block.NoFace) || Block.Blocks[bv.type] is ExplosiveBlock))
                        list.Add(BoundsUtil.FromMinMax(x, y, z, x + 1, y + 1, z + 1));
                }
        return list;
    }

    // How far the box may go along the axis before it meets one of the boxes.
    private static float clip(List<Bounds> _boxes, Bounds _bb, int _axis, float _d)
    {
        // Boxes that only touch within eps do not count as overlapping, and a box already passed
        // is ignored.
        const float eps = 0.0001f;
        foreach (Bounds b in _boxes)
        {
            bool overlap = true;
            for (int a = 0; a < 3; a++)
            {
                // A block limits the move only if it overlaps the box on both of the other two
                // axes.
                if (a != _axis && (_bb.max[a] <= b.min[a] + eps || _bb.min[a] >= b.max[a] - eps))
                    overlap = false;
            }
            if (!overlap)
                continue;
            // Only blocks ahead in the direction of travel shorten the move: a box ending at x 2.7
            // moving +0.5 toward a block at 3.0 gets 0.3.
            if (_d > 0f && _bb.max[_axis] <= b.min[_axis] + eps)
                _d = Mathf.Min(_d, b.min[_axis] - _bb.max[_axis]);
            else if (_d < 0f && _bb.min[_axis] >= b.max[_axis] - eps)
                _d = Mathf.Max(_d, b.max[_axis] - _bb.min[_axis]);
        }
        // With nothing in the way the full distance comes back unchanged.
        return _d;
    }
}
