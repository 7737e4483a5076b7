/// <summary>
/// Static helpers for world code: building a collider from chunk geometry around a point, switching
/// physics on a model, resolving hit transforms, testing whether a block cell is occupied, laying
/// out save folders, generating a flat world, and turning world time into day, hour and minute. The
/// path helpers and InitializeWorldSave read the GameWorld and GameName prefs when called, so those
/// prefs must be set before any save path is built.
/// </summary>
public class WorldUtils {
    public WorldUtils() {
    }
    public static UnityEngine.GameObject BuildCollisionMesh(World _world, UnityEngine.Vector3 _position, int _radius, float _lifetime, UnityEngine.GameObject _gameObject) {
        // A given GameObject is used where it stands, and only a new one is placed at _position; a
        // positive _lifetime adds a TemporaryObject with that life.
        if ((UnityEngine.Object)_gameObject == (UnityEngine.Object)null) {
            _gameObject = new UnityEngine.GameObject();
            _gameObject.transform.position = _position;
        }
        if ((double)_lifetime > 0.0) {
            _gameObject.AddComponent<TemporaryObject>().life = _lifetime;
        }
        UnityEngine.MeshCollider meshCollider = _gameObject.AddComponent<UnityEngine.MeshCollider>();
        MeshBuilder meshBuilder1 = new MeshBuilder();
        MeshBuilder meshBuilder2 = new MeshBuilder();
        // Water, grass, leaves and decals go to meshBuilder2, while only meshBuilder1's vertices
        // and triangles form the collider, so those layers add no collision.
        MeshBuilder[] meshBuilderArray = new MeshBuilder[AtlasRegistry.SpareIndex];
        for (int index = 0; index < meshBuilderArray.Length; ++index)
            meshBuilderArray[index] = index != AtlasRegistry.WaterIndex && index != AtlasRegistry.GrassIndex && (index != AtlasRegistry.LeavesIndex && index != AtlasRegistry.DecalsIndex) ? meshBuilder1 : meshBuilder2;
        new ChunkMeshBuilder(_world).BuildMeshesAround(_position, _radius, meshBuilderArray, false);
        UnityEngine.Mesh mesh = new UnityEngine.Mesh();
        mesh.vertices = meshBuilder1.Vertices.ToArray();
        mesh.triangles = meshBuilder1.Triangles.ToArray();
        meshCollider.sharedMesh = mesh;
        // The whole hierarchy, including children of a passed-in object, is moved to the collision
        // mesh layer.
        GameUtils.SetLayerRecursively(_gameObject, GameConstants.CollisionMeshLayer);
        return _gameObject;
    }
    public static void SetPhysicsEnabled(UnityEngine.GameObject _model, bool _bEnable, bool _bUseGravity) {
        // Disabling makes rigidbodies kinematic and turns colliders off; the gravity flag is
        // applied as given either way.
        foreach (UnityEngine.Rigidbody componentsInChild in _model.GetComponentsInChildren<UnityEngine.Rigidbody>()) {
            componentsInChild.isKinematic = !_bEnable;
            componentsInChild.useGravity = _bUseGravity;
        }
        foreach (UnityEngine.Collider componentsInChild in _model.GetComponentsInChildren<UnityEngine.Collider>())
            componentsInChild.enabled = _bEnable;
    }
    public static UnityEngine.Transform ResolveHitTransform(string _tag, UnityEngine.Transform _hitTransform) {
        // For E_BP_ tags the RootTransformReference target is used if that component exists;
        // otherwise the transform four parents up is returned, so such hits need at least four
        // ancestors. Other tags return the hit transform unchanged.
        if (_tag.StartsWith("E_BP_")) {
            RootTransformReference component = ((UnityEngine.Component) _hitTransform).GetComponent<RootTransformReference>();
            return !((UnityEngine.Object) component != (UnityEngine.Object) null) ? _hitTransform.parent.parent.parent.parent : component.RootTransform;
        }
        return _hitTransform;
    }
    public static bool IsPositionBlocked(Vector3i _focusedPos) {
        // A 0.4-radius sphere raised 0.5 above the block's position is tested; any collider not
        // tagged WorldMesh or Item counts as blocking, and no overlaps means not blocked.
        UnityEngine.Vector3 position = World.blockToTransformPos(_focusedPos) + new UnityEngine.Vector3(0.0f, 0.5f, 0.0f);
        foreach (UnityEngine.Collider overlapSphere in UnityEngine.Physics.OverlapSphere(position, 0.4f)) {
            if (!((UnityEngine.Component) overlapSphere).CompareTag("WorldMesh") && !((UnityEngine.Component) overlapSphere).CompareTag("Item"))
                return true;
        }
        return false;
    }
    public static void DebugDrawPath(Entity _e, NodeCursor _path, UnityEngine.Color _color) {
    }
    public static void InitializeWorldSave() {
        // Makes sure the world folder and save folder exist, then copies the world's main.ttw
        // header into the save folder with nextEntityID set to a fixed value.
        string str1 = GameUtils.GetDataPath("Data/Worlds") + "/" + GamePrefs.GetString(EnumGamePrefs.GameWorld);
        string saveGameDir = WorldUtils.GetSaveGameDir();
        if (!System.IO.Directory.Exists(str1))
            System.IO.Directory.CreateDirectory(str1);
        if (!System.IO.Directory.Exists(saveGameDir))
            System.IO.Directory.CreateDirectory(saveGameDir);
        WorldFileHeader worldFileHeader = new WorldFileHeader();
        string str2 = str1 + "/main.ttw";
        worldFileHeader.Load(str2);
        worldFileHeader.nextEntityID = 171;
        string str3 = saveGameDir + "/main.ttw";
        worldFileHeader.Save(str3);
    }
    public static void GenerateFlatWorld(string sLevelName, int dim) {
        WorldChunkCache _cpw = new WorldChunkCache();
        World _world = new World(null, null, _cpw, null, true);
        // Bounds are inclusive and use integer division: dim 5 gives -2..2, and so does dim 4, so
        // an even dim yields dim + 1 chunks per axis.
        _world.ChunkMinPos.x = -dim / 2;
        _world.ChunkMinPos.y = -dim / 2;
        _world.ChunkMaxPos.x = dim / 2;
        _world.ChunkMaxPos.y = dim / 2;
        IChunkProvider providerGenerateFlat = new ChunkProviderGenerateFlat(dim, sLevelName, "Default");
        providerGenerateFlat.Init(_world);
        WorldFileHeader tds = new WorldFileHeader();
        tds.SetFrom(_world, providerGenerateFlat);
        tds.ResetDynamicData();
        string str = GameUtils.GetDataPath("Data/Worlds") + "/" + sLevelName + "/main.ttw";
        // The header is saved first; the loop then asks the provider for every chunk in the
        // bounds, and SaveAll follows.
        tds.Save(str);
        for (int num3 = _world.ChunkMinPos.x; num3 <= _world.ChunkMaxPos.x; ++num3) {
            for (int num4 = _world.ChunkMinPos.y; num4 <= _world.ChunkMaxPos.y; ++num4)
                providerGenerateFlat.GetChunk(num3, num4);
        }
        providerGenerateFlat.SaveAll();
    }
    public static int GetWorldDay(ulong _worldTime) {
        // A day is 24000 ticks and an hour 1000, shifted by 8000 so time 0 is day 1, hour 8; time
        // 16500 becomes 24500, giving day 2, hour 0, minute 30.
        return (int) ((_worldTime + 8000UL) / 24000UL + 1UL);
    }
    public static int GetWorldHour(ulong _worldTime) {
        return (int) ((_worldTime + 8000UL) % 24000UL / 1000UL);
    }
    public static int GetWorldMinute(ulong _worldTime) {
        // The tick remainder within the hour is scaled to 60 and truncated, so each minute spans
        // about 16.7 ticks.
        return (int) ((float) ((_worldTime + 8000UL) % 1000UL) / 1000f * 60f);
    }
    public static string GetSaveGameDir() {
        // The save folder is Data/Worlds/<GameWorld>/Saves/<GameName>, and player and region data
        // sit in subfolders of it.
        return GameUtils.GetDataPath("Data/Worlds") + "/" + GamePrefs.GetString(EnumGamePrefs.GameWorld) + "/Saves/" + GamePrefs.GetString(EnumGamePrefs.GameName);
    }
    public static string GetPlayerDataDir() {
        return WorldUtils.GetSaveGameDir() + "/Player";
    }
    public static string GetSaveGameRegionDir() {
        return WorldUtils.GetSaveGameDir() + "/Region";
    }
    public static string GetSaveGameRegionDirDefault(string _levelName) {
        // The Default save's region folder for a given level; the overload below uses the current
        // GameWorld.
        return GameUtils.GetDataPath("Data/Worlds") + "/" + _levelName + "/Saves/Default/Region";
    }
    public static string GetSaveGameRegionDirDefault() {
        return WorldUtils.GetSaveGameRegionDirDefault(GamePrefs.GetString(EnumGamePrefs.GameWorld));
    }

    public static bool CheckIfStartedAsDedicatedServer() {
        // True on either flag, or when any command-line argument equals the batch-mode argument
        // exactly, with case-sensitive string Equals.
        if (GameManager.IsDedicatedServer || GamePrefs.GetBool(EnumGamePrefs.DedicatedServer))
            return true;
        foreach (string commandLineArg in System.Environment.GetCommandLineArgs()) {
            if (commandLineArg.Equals(GameConstants.BatchModeArgument))
                return true;
        }
        return false;
    }
}
