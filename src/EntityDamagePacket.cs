/*
 * Carries one damage event for an entity over the network: the constructor copies fields from a
 * DamageSource, Write and Read move them through a binary stream in one fixed order, and Process
 * rebuilds a DamageInfo and applies it to the target in the receiving world.
 */
using System;
using UnityEngine;
using System.IO;

// Entity hit/damage packet
public class EntityDamagePacket : NetPackage
{
    // Fields
    public int TargetEntityId;
    /// <summary>
    /// Filled from the source's GetEntityId and handed back to DamageInfo as its second argument.
    /// </summary>
    public int DamageType;
    /// <summary>
    /// Sent as a 16-bit short, so values outside -32768..32767 wrap; 40000 arrives as -25536.
    /// </summary>
    public int Strength;
    public float SourceX;
    public float SourceY;
    public float SourceZ;
    public string SourceName;
    public Vector3 Direction;
    public float KnockbackX;
    public float KnockbackY;
    public bool HasSpecialFlag;

    public bool bIgnoreConsecutiveDamages;

    // Type
    public EnumDamageSourceType damageStr;

    // Methods
    public EntityDamagePacket()
    {
    }

    public EntityDamagePacket(int _targetEntityId, DamageSource _damageSource, int _strength)
    {
        this.TargetEntityId = _targetEntityId;
        this.damageStr = _damageSource.GetName();
        this.Strength = _strength;
        this.DamageType = _damageSource.GetEntityId();
        this.SourceX = (_damageSource.GetSourcePosition()).x;
        this.SourceY = (_damageSource.GetSourcePosition()).y;
        this.SourceZ = (_damageSource.GetSourcePosition()).z;
        // BinaryWriter.Write(string) throws on null, so a missing name is stored as an empty
        // string.
        this.SourceName = _damageSource.GetSourceName() != null ? _damageSource.GetSourceName() : string.Empty;
        this.Direction = _damageSource.GetHitPosition();
        this.KnockbackX = (_damageSource.GetKnockback()).x;
        this.KnockbackY = (_damageSource.GetKnockback()).y;
        this.bIgnoreConsecutiveDamages = _damageSource.IsIgnoreConsecutiveDamages();
    }

    public override NetPacketType GetPacketId()
    {
        return NetPacketType.DamageEntity;
    }

    /// <summary>
    /// Field types and order must match Write exactly; a change to one needs the same change in the
    /// other.
    /// </summary>
    public override void Read(BinaryReader _reader)
    {
        this.TargetEntityId = _reader.ReadInt32();
        // The enum travels as a uint and is cast back through int.
        this.damageStr = (EnumDamageSourceType) (int) _reader.ReadUInt32();
        this.Strength = (int)_reader.ReadInt16();
        this.DamageType = _reader.ReadInt32();
        this.SourceX = _reader.ReadSingle();
        this.SourceY = _reader.ReadSingle();
        this.SourceZ = _reader.ReadSingle();
        this.SourceName = _reader.ReadString();
        // C# evaluates arguments left to right, so the three reads fill x, y and z in the order
        // Write sent them.
        this.Direction = new Vector3(_reader.ReadSingle(), _reader.ReadSingle(), _reader.ReadSingle());
        this.KnockbackX = _reader.ReadSingle();
        this.KnockbackY = _reader.ReadSingle();
        this.bIgnoreConsecutiveDamages = _reader.ReadBoolean();
    }

    public override void Write(BinaryWriter _writer)
    {
        base.Write(_writer);
        _writer.Write(this.TargetEntityId);
        _writer.Write((uint) this.damageStr);
        _writer.Write((short)this.Strength);
        _writer.Write(this.DamageType);
        _writer.Write(this.SourceX);
        _writer.Write(this.SourceY);
        _writer.Write(this.SourceZ);
        _writer.Write(this.SourceName);
        _writer.Write(this.Direction.x);
        _writer.Write(this.Direction.y);
        _writer.Write(this.Direction.z);
        _writer.Write(this.KnockbackX);
        _writer.Write(this.KnockbackY);
        _writer.Write(this.bIgnoreConsecutiveDamages);
    }

    /// <summary>
    /// Does nothing without a world, and drops the packet when GetEntity finds no entity for
    /// TargetEntityId.
    /// </summary>
    public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
    {
        if (_world == null)
        {
            return;
        }

        Entity entity = _world.GetEntity(this.TargetEntityId);
        if (entity != null)
        {
            DamageSource damageSource = new DamageInfo(
                this.damageStr,
                this.DamageType,
                new Vector3(this.SourceX, this.SourceY, this.SourceZ),
                this.SourceName,
                this.Direction,
                new Vector2(this.KnockbackX, this.KnockbackY)
            );
            damageSource.SetIgnoreConsecutiveDamages(this.bIgnoreConsecutiveDamages);
            entity.DamageEntity(damageSource, this.Strength, _world.isRemote);
        }
    }

    /// <summary>
    /// A fixed figure; the fields besides SourceName take 4+4+2+4+12+12+8+1 = 47 bytes on the wire,
    /// plus the length-prefixed name.
    /// </summary>
    public override int GetSizeInBytes()
    {
        return 50;
    }
}
