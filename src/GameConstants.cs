/*
 * Holds the program's fixed names, paths, file names and numeric settings, all as const or static
 * members. Const members are copied into callers at build time, while the static fields are set
 * once when the type initializes and may be reassigned at runtime. Several fields are derived from
 * earlier ones, such as the masks built from the bit indices and the aliases copied from
 * ServerPort, RespawnDelay and Is32Bit, so their declaration order matters. Two read-only
 * properties forward to other values on every read.
 */
using UnityEngine;

public class GameConstants
{
    /// <summary>
    /// A const value is built into the calling code, so changing one here affects only callers that
    /// are rebuilt.
    /// </summary>
    public const string GameName = "7 Days To Die";
    public const string GameShortName = "7DTD";
    public const string VersionStage = "Alpha";
    public const string VersionNumber = "5";
    public const string VersionString = "Alpha 5";
    public const int BuildNumber = 251570;
    public const string CopyrightNotice = "Copyright (c) in 2013 by Example Studio LLC.";
    public const int DefaultMaxPlayers = 8;
    public const string PlayerSaveFolderName = "Player";
    public const string WorldsFolder = "Data/Worlds";
    public const string PrefabsFolder = "Data/Prefabs";
    public const string ConfigFolder = "Data/Config";
    public const string GroupsFolder = "Data/Config/Groups";
    public const string ConfigDirectory = "Data/Config";
    public const string ConfigDirectoryPrimary = "Data/Config";
    public const string ConfigDirectorySecondary = "Data/Config";
    public const string PrefabsDirectory = "Data/Prefabs";
    public const string BackgroundImagePath = "Data/Textures/misc/background.jpg";
    public const string ItemsFolder = "Items";
    public const string TexturesFolder = "Textures";
    public const string WeaponsFolder = "Items/Weapons";
    public const string AtlasesFolder = "Textures/Atlases";
    public const string BiomeSoundsFolder = "Sounds/Biomes";
    public const string ConfigFolderPath = "Data/Config";
    public const string EnvironmentTexturesFolder = "Textures/Environment";
    public const string SavesFolder = "Saves";
    public const string RegionFolder = "Region";
    public const string PlayerFolder = "Player";
    public const string InternalConfigFolder = "DataInternal/Config";
    public const string WorldFileExtension = ".ttw";
    public const string TemplateFileExtension = ".tts";
    public const string PlayedFileExtension = ".played";
    public const string SettingsFileExtension = ".sdf";
    public const string MainWorldFileName = "main.ttw";
    public const string DefaultName = "Default";
    public const string MainWorldFile = "main.ttw";
    public const string GameOptionsFile = "gameOptions.sdf";
    public const string BanListFile = "ban.txt";
    public const string PrefabsFile = "prefabs.xml";
    public const string EntitiesFile = "entities.xml";
    public const string EntitySpawnersFile = "entityspawners.xml";
    public const string XmlFileExtension = ".xml";
    public const byte MaxLightLevel = 15;
    /// <summary>
    /// The static fields from here on are initialized in textual order; a field read before its own
    /// initializer runs still holds its default value, so the derived fields below must stay after
    /// their sources.
    /// </summary>
    public static bool IsInitialized = false;
    /// <summary>
    /// IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so this reflects the running
    /// process.
    /// </summary>
    public static bool Is32Bit = System.IntPtr.Size == 4;
    public static string[] StartupArgs = new string[0];
    public static string ServerAccessKey = "";
    public static string ServerLoginToken = "";
    public static string ServerSignature = "";
    public static string ServerRegistrationKey = "";
    public static int ServerPort = 23465;
    public static string FacilitatorUrl = "http://facilitator.example/facilitator.txt";
    public static string LaunchArgument = null;
    public static Vector2i DefaultResolution = new Vector2i(640, 480);
    public static string DedicatedServerArgument = "-dedicated";
    public static int InitialState = 0;
    public static int BitIndexA = 2;
    public static int BitIndexB = 10;
    public static int BitIndexC = 11;
    public static int BitIndexD = 12;
    public static int BitIndexE = 13;
    public static int BitIndexF = 14;
    /// <summary>
    /// BitIndexE is 13, so this is 8192, and BitMaskA below is 1 &lt;&lt; 2 = 4. If these lines
    /// moved above the index fields, the indices would still read 0 and both masks would be 1.
    /// </summary>
    public static int BitMaskE = 1 << GameConstants.BitIndexE;
    public static int BitMaskA = 1 << GameConstants.BitIndexA;
    /// <summary>
    /// ~4 clears bit 2 in an AND and keeps every other bit.
    /// </summary>
    public static int InverseMaskA = ~GameConstants.BitMaskA;
    /// <summary>
    /// ~(8192 | 4) = ~8196, which clears bits 13 and 2 in a single AND.
    /// </summary>
    public static int InverseMaskAE = ~(GameConstants.BitMaskE | GameConstants.BitMaskA);
    public static int DefaultMask = GameConstants.BitMaskE;
    public static int TargetFrameRate = 30;
    public static int MaxFrameRate = 60;
    public static int ShortDistance = 50;
    public static int LongDistance = 90;
    public static int ViewRadius = 20;
    public static float UiScale = 1f;
    public static int ChunkSize = 8;
    public static float MaxRenderDistance = 250f;
    public static int MaxEntityCount = 25000;
    public static int RandomSeedDefault = 6789;
    public static int MaxSplitScreens = 4;
    public static int MinLevel = 0;
    public static int MaxLevel = 10;
    public static float RespawnDelay = 5f;
    public static float SaveInterval = 5f;
    public static float AutosaveDelay = 4f;
    public static float HitFlashDuration = 2f;
    public static float SpawnRadius = 5f;
    public static float MinimumDamage = 0f;
    public static float MaxDamage = 3f;
    public static float MinimumStep = 0.15f;
    public static float MaxWorldHeight = 300f;
    public static float LoadTimeout = 60f;
    public static float ConnectTimeout = 30f;
    public static float KeepAliveInterval = 60f;
    public static float MaxFloat = float.MaxValue;
    public static float MaxFloatLimit = float.MaxValue;
    public static float MaxFloatCap = float.MaxValue;
    public static int InventorySlots = 20;
    public static float PickupRange = 10f;
    public static int HotbarSlots = 30;
    public static int ChunkHeight = 72;
    public static int ChunkLayers = 8;
    public static int ChunkWidth = 72;
    public static int ChunkDepth = 8;
    public static int MaxBlockStack = 3;
    public static float DayLengthFactor = 0.5f;
    public static float NightLengthFactor = 1.5f;
    public static float WeatherChance = 0.5f;
    public static int MaxWeatherLevel = 10;
    public static int MinWeatherLevel = 2;
    /// <summary>
    /// All three team arrays hold three entries, so an index from 0 to 2 selects the matching slot
    /// in each.
    /// </summary>
    public static Color[] PlayerTeamColors = new Color[]
				{
					Color.white,
					new Color(0f, 0.8f, 1f),
					Color.red
				};
    public static string[] TeamNames = new string[]
				{
					"No",
					"BLUE",
					"RED"
				};
    public static string[] TeamDisplayNames = new string[]
				{
					"Soldier Blue",
					"Soldier Blue",
					"Soldier Red"
				};
    public static float LabelOffsetY = 11f;
    public static float IconWidth = 48f;
    public static float IconHeight = 48f;
    public static float PlayerHeight = 1.6f;
    public static float PlayerRadius = 0.8f;
    public static float CrouchHeightRatio = 0.6f;
    public static int MaxStamina = 70;
    public static int ExperienceStep = 10;
    public static int MaxExperienceLevel = 20;
    public static Color DangerColor = new Color(0.8f, 0f, 0.08f);
    public static Color OverlayColor = new Color(0.8f, 0f, 0f, 0.5f);
    public static Color HighlightColor = new Color(0.75f, 0.85f, 1f);
    public static bool AllowBuilding = true;
    public static Vector3 SpawnOffset = new Vector3(0f, 200f, 0f);
    public static Vector3 OriginPoint = new Vector3(0f, 0f, 0f);
    public static BlockValue SeedSource = new BlockValue(1u);
    /// <summary>
    /// This field and the three below it copy their sources once, at type initialization; later
    /// assignments to Is32Bit, ServerPort or DedicatedServerArgument are not seen through them.
    /// </summary>
    public static bool IsOS32Bit = GameConstants.Is32Bit;
    public static int DefaultServerPort = GameConstants.ServerPort;
    public static int cDefaultPort = GameConstants.ServerPort;
    public static string cCmdServer = GameConstants.DedicatedServerArgument;
    public static string BatchModeArgument = "-batchmode";

    /// <summary>
    /// Evaluated on each read, so it reports GameManager's current value rather than a copy.
    /// </summary>
    public static bool IsDedicatedServer { get { return GameManager.IsDedicatedServer; } }

    public static string cWebsite = "http://www.example.com";
    public static string cWikiDownloads = "http://www.example.com/wiki/downloads";
    public static int TicksPerSecond = 20;
    public static int MaxBlockDamage = 15;

    /// <summary>
    /// Unlike the copied aliases, this reads MaxBlockDamage on each access, so a runtime change to
    /// MaxBlockDamage shows here too.
    /// </summary>
    public static int BlockMaxDamage { get { return MaxBlockDamage; } }

    public static int FullBlockDamage = 8;
    public static bool sinkBillboards = true;
    public static bool smoothTerrain = true;
    public static float ItemDropLifetime = 60f;
    /// <summary>
    /// -1 has every bit set, so as a layer mask it selects all 32 layers.
    /// </summary>
    public static int ExplosionLayerMask = -1;
    /// <summary>
    /// This holds the layer index 10 itself, not a mask; cLayerItemMask below is the mask 1
    /// &lt;&lt; 12 = 4096.
    /// </summary>
    public static int CollisionMeshLayer = GameConstants.BitIndexB;
    public static int cLayerItemMask = 1 << GameConstants.BitIndexD;
    public static int cVoxelHitMask = -1;
    public static Vector3 cSpawnErrorPos = new Vector3(0f, 250f, 0f);
    public static float cWelcomeScreenDuration = 3f;
    /// <summary>
    /// Copies RespawnDelay, which is 5, only at initialization.
    /// </summary>
    public static float cDeathTimeDelay = GameConstants.RespawnDelay;
    public static float cRepositionTimeDelay = 1f;
    public const int cNextRoundDelay = 10;
    public static float cBlockInteractDistance = 4f;
    public static float cEntityInteractDistance = 4f;
    /// <summary>
    /// Arrays are reference types, so TeamColors and PlayerTeamColors name one array, and changing
    /// an element through either name changes both.
    /// </summary>
    public static Color[] TeamColors = GameConstants.PlayerTeamColors;
    public static int MaxTeamNumber = 2;
    public static int TeamCount = 2;
    public static int DefaultTickets = 100;
    public static string cGameSceneName = "SceneGame";
}
