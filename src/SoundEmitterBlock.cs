/*
 * Plays a looping sound at a tile entity's world position while checkPlayerNearby finds someone
 * within its ranges, and stops the sound once no one is found. The invoked flag records whether
 * this entity started the sound, so UpdateTick calls the audio manager only when that changes. The
 * clip and ranges are saved by write and restored by Read.
 */
using System;
using System.IO;

using UnityEngine;


public class SoundEmitterBlock : TileEntity {
    public int audioClip;
    /// <summary>
    /// True while this entity's sound is started. SetAudioClip checks it to restart playback with
    /// the new clip.
    /// </summary>
    private bool invoked;
    public int rangeXZ;
    public int rangeYMinus;
    public int rangeYPlus;

    public int dXZ { get { return rangeXZ; } set { rangeXZ = value; } }

    public int dYm { get { return rangeYMinus; } set { rangeYMinus = value; } }

    public int dYp { get { return rangeYPlus; } set { rangeYPlus = value; } }

    public SoundEmitterBlock (Chunk _chunk, Vector3i _pos, int _entityId, int _audioClip, int _dXZ, int _dYm, int _dYp) : base (_chunk, _pos, _entityId) {
        audioClip = _audioClip;
        rangeXZ = _dXZ;
        rangeYMinus = _dYm;
        rangeYPlus = _dYp;
    }

    public override void UpdateTick (World world) {
        var tmp = checkPlayerNearby (world, rangeXZ, rangeYMinus, rangeYPlus);
        var nearby = tmp != null;
        if (!invoked && nearby) {
            invoked = true;
            world.audioManager.StartSoundAtPosition (ToWorldPos(), audioClip, true);
        } else if (invoked && !nearby) {
            invoked = false;
            world.audioManager.StopSoundAtPosition (ToWorldPos());
        }
    }

    /// <summary>
    /// Reads the fields in the order write emits them after the base data. Ranges are stored as
    /// UInt16, so values outside 0..65535 come back changed. The clip is written as UInt32 and read
    /// as Int32, which keeps the same bits.
    /// </summary>
    public static TileEntity Read (BinaryReader stream, Chunk _chunk, Vector3i _position, int _entityId) {
        int _audioClip = stream.ReadInt32 ();
        int _dXZ = stream.ReadUInt16 ();
        int _dYm = stream.ReadUInt16 ();
        int _dYp = stream.ReadUInt16 ();
        return new SoundEmitterBlock (_chunk, _position, _entityId, _audioClip, _dXZ, _dYm, _dYp);
    }

    public override void write (BinaryWriter stream) {
        base.write (stream);
        stream.Write ((UInt32) audioClip);
        stream.Write ((UInt16) rangeXZ);
        stream.Write ((UInt16) rangeYMinus);
        stream.Write ((UInt16) rangeYPlus);
    }

    public int GetAudioClip () {
        return audioClip;
    }

    public void SetAudioClip (World world, int _ac) {
        audioClip = _ac;
        if (invoked) {
            world.audioManager.StopSoundAtPosition (ToWorldPos());
            world.audioManager.StartSoundAtPosition (ToWorldPos(), audioClip, true);
        }
    }

    public override void OnUnload (World world) {
        // Stops the sound without clearing invoked.
        world.audioManager.StopSoundAtPosition (ToWorldPos());
    }
    public override TileEntityType GetTileEntityType () {
        return TileEntityType.Music;
    }
}
