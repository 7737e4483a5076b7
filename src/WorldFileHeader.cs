/*
 * Reads and writes the header fields of a world file as little-endian binary in one fixed order,
 * so any field added to Save must be read at the same place in Load. SetFrom copies the values
 * from the running world, the chunk provider and the game prefs before a save. ResetDynamicData
 * puts the clock and entity counter back to their starting values.
 */
using System.IO;

/// <summary>
/// main.ttw: what a world and a saved game keep besides their chunks ('ttw\0', a version, then
/// the fields in order).
/// </summary>
public class WorldFileHeader
{
    private const uint cVersion = 1;

    public int seed;
    public int activeGameMode;
    public ulong worldTime;
    /// <summary>
    /// This is the same starting id that ResetDynamicData restores.
    /// </summary>
    public int nextEntityID = 171;
    public EnumChunkProviderId chunkProviderId = EnumChunkProviderId.Disc;
    public Vector2i chunkMinPos;
    public Vector2i chunkMaxPos;

    public void Load(string _path)
    {
        using (BinaryReader br = new BinaryReader(File.OpenRead(_path)))
        {
            // The || stops at the first wrong byte. A file too short for a field makes
            // BinaryReader throw instead of this IOException.
            if (br.ReadByte() != 't' || br.ReadByte() != 't' || br.ReadByte() != 'w' || br.ReadByte() != 0)
                throw new IOException("Wrong world header: " + _path);
            // The version is read only to move past it, so its value is not checked.
            br.ReadUInt32();
            seed = br.ReadInt32();
            activeGameMode = br.ReadInt32();
            worldTime = br.ReadUInt64();
            nextEntityID = br.ReadInt32();
            // The int is cast without a check, so a value with no matching enum name is still
            // kept.
            chunkProviderId = (EnumChunkProviderId)br.ReadInt32();
            chunkMinPos = new Vector2i(br.ReadInt32(), br.ReadInt32());
            chunkMaxPos = new Vector2i(br.ReadInt32(), br.ReadInt32());
        }
    }

    /// <summary>
    /// Writes the file, creating its folder.
    /// </summary>
    public void Save(string _path)
    {
        string dir = Path.GetDirectoryName(_path);
        // A bare file name gives an empty folder, and then no folder is created.
        if (!string.IsNullOrEmpty(dir))
            Directory.CreateDirectory(dir);
        // File.Create overwrites any existing file from the start.
        using (BinaryWriter bw = new BinaryWriter(File.Create(_path)))
        {
            bw.Write((byte)'t'); bw.Write((byte)'t'); bw.Write((byte)'w'); bw.Write((byte)0);
            bw.Write(cVersion);
            bw.Write(seed);
            bw.Write(activeGameMode);
            bw.Write(worldTime);
            bw.Write(nextEntityID);
            bw.Write((int)chunkProviderId);
            bw.Write(chunkMinPos.x); bw.Write(chunkMinPos.y);
            bw.Write(chunkMaxPos.x); bw.Write(chunkMaxPos.y);
        }
    }

    public void SetFrom(World _world, IChunkProvider _chunkProvider)
    {
        seed = _world.Seed;
        // The game mode comes from the current prefs and not from the world.
        activeGameMode = GameMode.GetID(GamePrefs.GetString(EnumGamePrefs.GameMode));
        worldTime = _world.worldTime;
        nextEntityID = EntityFactory.nextEntityID;
        chunkMinPos = _world.ChunkMinPos;
        chunkMaxPos = _world.ChunkMaxPos;
        chunkProviderId = _chunkProvider.GetProviderId();
    }

    /// <summary>
    /// Forgets what a game changed: the clock and the entity ids start again.
    /// </summary>
    public void ResetDynamicData()
    {
        worldTime = 0;
        nextEntityID = 171;
    }
}
