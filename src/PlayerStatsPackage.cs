/*
 * Snapshots a player-like entity's flags, counters, held and worn items, name, team and spawn
 * points. It serializes them in a fixed binary order and applies them to the matching entity in a
 * receiving world. A sender builds it from an Entity2 and calls Write; a receiver creates it
 * empty, calls Read and then Process. Read must consume fields in exactly the order Write emits
 * them after the base data, because the stream carries no field tags. Several integer fields are
 * narrowed to 16 or 8 bits on the wire, so they round-trip only within those ranges.
 */
using System;
using System.IO;
using UnityEngine;

public class PlayerStatsPackage : NetPackage
{
    private int entityId;
    private bool rightArmAnimationAttack;
    private bool rightArmAnimationUse;
    private bool jetpackActive;
    private bool jetpackWearing;
    private bool parachuteWearing;
    private bool approachingEnemy;
    private bool aimingGun;
    private bool movementRunning;
    private bool crouching;
    private bool spawned;
    private bool jumping;
    private bool climbing;
    private bool specialAttack;
    private bool specialAttack2;
    private bool raging;
    /// <summary>
    /// Died, killedZombies, killedPlayers and health go on the wire as Int16, so only values from
    /// -32768 to 32767 come back unchanged.
    /// </summary>
    private int died;
    private int score;
    private int credit;
    private int killedZombies;
    private int killedPlayers;
    private ItemStack holdingItemStack;
    private byte holdingItemIdx;
    private int health;
    /// <summary>
    /// teamNumber and causeOfDeath are written as a single byte, so they round-trip only within 0
    /// to 255.
    /// </summary>
    private int teamNumber;
    private string entityName;
    private ItemStack itemArmor;
    private ItemStack itemOnBack;
    private int causeOfDeath;
    /// <summary>
    /// Null when no spawn points were sent; Read never leaves it as an empty array.
    /// </summary>
    private Vector3i[] spawnPoints;

    public PlayerStatsPackage()
    {
    }

    /// <summary>
    /// Captures the entity's current state. holdingItemIdx is cast to byte, so an index of 256
    /// would be stored as 0.
    /// </summary>
    public PlayerStatsPackage(Entity2 _entity)
    {
        this.entityId = _entity.entityId;
        this.rightArmAnimationAttack = _entity.RightArmAnimationAttack;
        this.rightArmAnimationUse = _entity.RightArmAnimationUse;
        this.jetpackActive = _entity.JetpackActive;
        this.jetpackWearing = _entity.JetpackWearing;
        this.parachuteWearing = _entity.ParachuteWearing;
        this.approachingEnemy = _entity.ApproachingEnemy;
        this.aimingGun = _entity.AimingGun;
        this.movementRunning = _entity.MovementRunning;
        this.crouching = _entity.Crouching;
        this.spawned = _entity.Spawned;
        this.jumping = _entity.Jumping;
        this.climbing = _entity.Climbing;
        this.specialAttack = _entity.SpecialAttack;
        this.specialAttack2 = _entity.SpecialAttack2;
        this.raging = _entity.Raging;
        this.died = _entity.Died;
        this.score = _entity.Score;
        this.credit = _entity.Credit;
        this.killedPlayers = _entity.KilledPlayers;
        this.killedZombies = _entity.KilledZombies;
        this.holdingItemStack = _entity.inventory.holdingItemStack;
        this.holdingItemIdx = (byte)_entity.inventory.holdingItemIdx;
        this.itemArmor = _entity.inventory.itemArmor;
        this.itemOnBack = _entity.inventory.itemOnBack;
        this.health = _entity.Health;
        this.teamNumber = _entity.TeamNumber;
        this.entityName = _entity.EntityName;
        this.causeOfDeath = _entity.CauseOfDeath;
        this.spawnPoints = _entity.SpawnPoints.GetCopy();
    }

    public override NetPacketType GetPacketId()
    {
        return NetPacketType.PlayerStats;
    }

    /// <summary>
    /// Field order here mirrors Write exactly. Adding, removing or swapping a field on one side
    /// only shifts every later value read.
    /// </summary>
    public override void Read(BinaryReader _reader)
    {
        this.entityId = _reader.ReadInt32();
        this.rightArmAnimationAttack = _reader.ReadBoolean();
        this.rightArmAnimationUse = _reader.ReadBoolean();
        this.jetpackActive = _reader.ReadBoolean();
        this.jetpackWearing = _reader.ReadBoolean();
        this.parachuteWearing = _reader.ReadBoolean();
        this.approachingEnemy = _reader.ReadBoolean();
        this.aimingGun = _reader.ReadBoolean();
        this.movementRunning = _reader.ReadBoolean();
        this.crouching = _reader.ReadBoolean();
        this.spawned = _reader.ReadBoolean();
        this.jumping = _reader.ReadBoolean();
        this.climbing = _reader.ReadBoolean();
        this.specialAttack = _reader.ReadBoolean();
        this.specialAttack2 = _reader.ReadBoolean();
        this.raging = _reader.ReadBoolean();
        this.died = (int)_reader.ReadInt16();
        this.score = _reader.ReadInt32();
        this.credit = _reader.ReadInt32();
        this.killedZombies = (int)_reader.ReadInt16();
        this.killedPlayers = (int)_reader.ReadInt16();
        // Item stacks are read into the objects already held by these fields, through their own
        // Read methods, rather than into new instances.
        this.holdingItemStack.Read(_reader);
        this.holdingItemIdx = _reader.ReadByte();
        this.health = (int)_reader.ReadInt16();
        this.teamNumber = (int)_reader.ReadByte();
        this.entityName = _reader.ReadString();
        this.itemArmor.Read(_reader);
        this.itemOnBack.Read(_reader);
        this.causeOfDeath = (int)_reader.ReadByte();
        // Spawn points arrive as a one-byte count followed by three Int32 coordinates each. For
        // example, a count of 2 is followed by 24 bytes.
        byte b = _reader.ReadByte();
        if (b > 0) {
            this.spawnPoints = new Vector3i[(int)b];
            for (int i = 0; i < (int)b; i++) {
                this.spawnPoints[i] = new Vector3i(_reader.ReadInt32(), _reader.ReadInt32(), _reader.ReadInt32());
            }
        } else {
            // A zero count yields null rather than an empty array, matching how Write encodes
            // null.
            this.spawnPoints = null;
        }
    }

    /// <summary>
    /// Base data is written first, then the fields in the order Read expects.
    /// </summary>
    public override void Write(BinaryWriter _writer)
    {
        base.Write(_writer);
        _writer.Write(this.entityId);
        _writer.Write(this.rightArmAnimationAttack);
        _writer.Write(this.rightArmAnimationUse);
        _writer.Write(this.jetpackActive);
        _writer.Write(this.jetpackWearing);
        _writer.Write(this.parachuteWearing);
        _writer.Write(this.approachingEnemy);
        _writer.Write(this.aimingGun);
        _writer.Write(this.movementRunning);
        _writer.Write(this.crouching);
        _writer.Write(this.spawned);
        _writer.Write(this.jumping);
        _writer.Write(this.climbing);
        _writer.Write(this.specialAttack);
        _writer.Write(this.specialAttack2);
        _writer.Write(this.raging);
        _writer.Write((short)this.died);
        _writer.Write(this.score);
        _writer.Write(this.credit);
        _writer.Write((short)this.killedZombies);
        _writer.Write((short)this.killedPlayers);
        this.holdingItemStack.Write(_writer);
        _writer.Write(this.holdingItemIdx);
        _writer.Write((short)this.health);
        _writer.Write((byte)this.teamNumber);
        _writer.Write(this.entityName);
        this.itemArmor.Write(_writer);
        this.itemOnBack.Write(_writer);
        _writer.Write((byte)this.causeOfDeath);
        // The count travels as one byte, covering 0 to 255 points. A null array is sent as a zero
        // count with no coordinates after it.
        _writer.Write((byte)((this.spawnPoints == null) ? 0 : this.spawnPoints.Length));
        if (this.spawnPoints != null) {
            int num = this.spawnPoints.Length;
            for (int i = 0; i < num; i++) {
                Vector3i spawnPoint = this.spawnPoints[i];
                _writer.Write(spawnPoint.x);
                _writer.Write(spawnPoint.y);
                _writer.Write(spawnPoint.z);
            }
        }
    }

    /// <summary>
    /// Without a world the packet is ignored. Otherwise the entity is looked up by ID and updated
    /// only when it is an Entity2.
    /// </summary>
    public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
    {
        if (_world == null) {
            return;
        }
        Entity entity = _world.GetEntity(this.entityId);
        if (entity != null && entity is Entity2) {
            Entity2 entityPlayer = (Entity2)entity;
            entityPlayer.RightArmAnimationAttack = this.rightArmAnimationAttack;
            entityPlayer.RightArmAnimationUse = this.rightArmAnimationUse;
            entityPlayer.JetpackActive = this.jetpackActive;
            entityPlayer.JetpackWearing = this.jetpackWearing;
            entityPlayer.ParachuteWearing = this.parachuteWearing;
            entityPlayer.ApproachingEnemy = this.approachingEnemy;
            entityPlayer.AimingGun = this.aimingGun;
            entityPlayer.MovementRunning = this.movementRunning;
            entityPlayer.Crouching = this.crouching;
            entityPlayer.Spawned = this.spawned;
            entityPlayer.Jumping = this.jumping;
            entityPlayer.Climbing = this.climbing;
            entityPlayer.SpecialAttack = this.specialAttack;
            entityPlayer.SpecialAttack2 = this.specialAttack2;
            entityPlayer.Raging = this.raging;
            entityPlayer.Died = this.died;
            entityPlayer.Score = this.score;
            entityPlayer.Credit = this.credit;
            entityPlayer.KilledZombies = this.killedZombies;
            entityPlayer.KilledPlayers = this.killedPlayers;
            entityPlayer.Health = this.health;
            entityPlayer.EntityName = this.entityName;
            entityPlayer.TeamNumber = this.teamNumber;
            entityPlayer.CauseOfDeath = this.causeOfDeath;
            // Only remote entities reporting positive health are marked alive. A health of 0 or
            // below leaves the alive state as it is.
            if (entityPlayer.isEntityRemote && this.health > 0) {
                entityPlayer.SetAlive();
            }
            // The received stack is written into the slot at holdingItemIdx only when Equals finds
            // it differs from the stack already there.
            if (!entityPlayer.inventory.GetOnInventoryPosition((int)this.holdingItemIdx).Equals(this.holdingItemStack)) {
                entityPlayer.inventory.SetItem((int)this.holdingItemIdx, this.holdingItemStack);
            }
            // The selected slot index is changed only when it differs from the received one.
            if (entityPlayer.inventory.holdingItemIdx != (int)this.holdingItemIdx) {
                entityPlayer.inventory.SetHoldingItemIdx((int)this.holdingItemIdx);
            }
            // Passes the received array, which is null when no spawn points were sent.
            entityPlayer.SpawnPoints.Set(this.spawnPoints);
            // On the server, the entity is flagged as having changed stats after the update.
            if (Network.isServer) {
                entityPlayer.bPlayerStatsChanged = true;
            }
        } else {
            // Packets for unknown IDs or for entities that are not Entity2 are dropped, with a log
            // line naming the packet type and the ID.
            Debug.Log(string.Concat(new object[]
            {
                "Discarding ",
                base.GetType().Name,
                " for entity Id=",
                this.entityId
            }));
        }
    }

    /// <summary>
    /// Returns a fixed value of 60, whatever the name length, item data or spawn point count.
    /// </summary>
    public override int GetSizeInBytes()
    {
        return 60;
    }
}
