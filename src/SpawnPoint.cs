using System;
using System.IO;
using UnityEngine;

/*
 * Responsibility for spawn positions is split up:
 * * SpawnPosition: all the data and some specialized member methods regarding a single spawn position.
 * * SpawnPointList: all stuff that has to do with multiple spawn positions (of a kind), including how to write and read them.
 */
public struct SpawnPosition
{
    /// <summary>
    /// Returned when the list is empty. It is the origin with heading 0, so it looks the same as a
    /// real spawn at the origin.
    /// </summary>
    public static SpawnPosition Undef = new SpawnPosition(Vector3.zero, 0);

    public Vector3 position;
    public float heading;

    public SpawnPosition(Vector3i _blockPos, float _heading)
    {
        // The 0.5 offset centres the position in the block on x and z, and y stays at the bottom
        // of the block. Block (3, 10, -2) gives (3.5, 10, -1.5).
        position = _blockPos.ToVector3() + new Vector3(0.5f, 0f, 0.5f);
        heading = _heading;
    }
    public SpawnPosition(Vector3 _position, float _heading)
    {
        position = _position;
        heading = _heading;
    }
    public Vector3i ToBlockPos()
    {
        return new Vector3i(GameUtils.FloorToInt(position.x), GameUtils.FloorToInt(position.y), GameUtils.FloorToInt(position.z));
    }
}

public class SpawnPointList : System.Collections.Generic.List<SpawnPoint> {
    private static uint SPAWN_POINT_VERSION = 1;
    public SpawnPoint Find(Vector3i _blockPos)
    {
        foreach (SpawnPoint sp in this)
        {
            Vector3i v3i = sp.spawnPosition.ToBlockPos();
            if(v3i.Equals(_blockPos))
            {
                return sp;
            }
        }
        return null;
    }
    public SpawnPosition GetRandomSpawnPosition()
    {
        if (Count > 0)
        {
            return this[UnityEngine.Random.Range(0, Count)].spawnPosition;
        }
        return SpawnPosition.Undef;
    }
    public void Read(BinaryReader _br)
    {
        Clear();
        // Must mirror Write: one version byte, an Int32 count, then each point read with that
        // version. The list is cleared first, so loading replaces its contents.
        uint version = _br.ReadByte();
        int count = _br.ReadInt32();
        for (int i = 0; i < count; ++i)
        {
            var spawnPoint = new SpawnPoint();
            spawnPoint.Read(_br, version);
            Add(spawnPoint);
        }
    }
    public void Write(BinaryWriter _bw)
    {
        // The version is stored as one byte, so it must stay at 255 or below.
        _bw.Write((byte)SPAWN_POINT_VERSION);
        _bw.Write(Count);
        foreach (SpawnPoint spawnPoint in this)
        {
            spawnPoint.Write(_bw);
        }
    }
}

/// <summary>
/// A player's spawn point (a placed spawn block): where and facing which way the player appears.
/// </summary>
public class SpawnPoint
{
    public SpawnPosition spawnPosition;

    public SpawnPoint()
    {
    }

    public SpawnPoint(Vector3i _blockPos, float _heading)
    {
        spawnPosition = new SpawnPosition(_blockPos, _heading);
    }

    public void Read(BinaryReader _br, uint _version)
    {
        spawnPosition = new SpawnPosition(new Vector3(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle()), _br.ReadSingle());
    }

    public void Write(BinaryWriter _bw)
    {
        _bw.Write(spawnPosition.position.x);
        _bw.Write(spawnPosition.position.y);
        _bw.Write(spawnPosition.position.z);
        _bw.Write(spawnPosition.heading);
    }
}
