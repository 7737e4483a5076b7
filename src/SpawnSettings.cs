/*
 * Holds per-team spawn points, counts, tickets and block positions together with one player's
 * respawn state. The constructor fills in defaults, then overrides some of them from values saved
 * in PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnSettings
{
    public List<Vector3>[] SpawnPointsByTeam;
    public int[] CountsByTeam;
    public int[] TicketsByTeam;
    public List<Vector3i>[] BlockPositionsByTeam;
    public RespawnType Respawn;
    public EntityPlayerLocal Player;
    public int DefaultSpawnHealth;
    public bool IsRespawnPending;
    public int RespawnCount;
    public bool IsEnabled;
    public int RespawnDelay;
    public bool MobsDieAtDay;
    public int SpawnCounter;
    public Vector3i SpawnPosition;
    public bool SpawnHealthEnabled;
    public int LastSpawnTick;
    public float RespawnTimer;
    public bool IsDead;
    public bool IsSpawning;
    public int DefaultTicketLimit;
    public int MaxTickets;

    public SpawnSettings()
    {
        // Arrays get TeamCount + 1 slots so team numbers serve directly as indices, which assumes
        // TeamCount is at least 2. Slot 0 has no spawn-point list, so reading team 0's spawn
        // points yields null.
        SpawnPointsByTeam = new List<Vector3>[GameConstants.TeamCount + 1];
        SpawnPointsByTeam[0] = null;
        SpawnPointsByTeam[1] = new List<Vector3>();
        SpawnPointsByTeam[2] = new List<Vector3>();
        CountsByTeam = new int[GameConstants.TeamCount + 1];
        TicketsByTeam = new int[GameConstants.TeamCount + 1];
        BlockPositionsByTeam = new List<Vector3i>[GameConstants.TeamCount + 1];
        BlockPositionsByTeam[0] = new List<Vector3i>();
        BlockPositionsByTeam[1] = new List<Vector3i>();
        BlockPositionsByTeam[2] = new List<Vector3i>();
        DefaultSpawnHealth = Entity.DefaultHealth;
        TicketsByTeam[1] = GameConstants.DefaultTickets;
        TicketsByTeam[2] = GameConstants.DefaultTickets;
        IsEnabled = true;
        SpawnHealthEnabled = true;
        MobsDieAtDay = true;
        // A saved flag counts as true only when stored as 1; any other stored value turns it off,
        // and a missing key keeps the default set above.
        if (PlayerPrefs.HasKey("level.mobsdieatday"))
        {
            MobsDieAtDay = (PlayerPrefs.GetInt("level.mobsdieatday") == 1);
        }
        if (PlayerPrefs.HasKey("level.spawnhealth"))
        {
            SpawnHealthEnabled = (PlayerPrefs.GetInt("level.spawnhealth") == 1);
        }
        DefaultTicketLimit = Entity.DefaultHealth;
        // Without this key, MaxTickets keeps its default of 0.
        if (PlayerPrefs.HasKey("level.maxtickets"))
        {
            MaxTickets = PlayerPrefs.GetInt("level.maxtickets");
        }
    }
}
