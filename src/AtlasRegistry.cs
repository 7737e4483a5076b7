/*
 * Holds the fixed set of world render layers, each pairing a mesh name and tag, shadow flags, a
 * texture atlas and, outside a dedicated server, a material built from a named shader.
 * CreateLayers fills the static Layers array, and the static index fields address positions in it,
 * so array order and index values must agree. SetDebugStability swaps shaders on four of those
 * layers and records the state, and ClearLayers drops the array. Meshes and vt are alternative
 * accessors for Layers and for the instance atlas.
 */
using UnityEngine;

public class AtlasRegistry
{
	/// <summary>
	/// Left at its default of 0, so the opaque layer sits first in Layers.
	/// </summary>
	public static int OpaqueIndex;

	/// <summary>
	/// Null until CreateLayers runs and again after ClearLayers; entry order matches the index
	/// fields below.
	/// </summary>
	public static AtlasRegistry[] Layers;

	public static AtlasRegistry[] Meshes
	{
		get
		{
			return Layers;
		}
	}

	public TextureAtlas vt
	{
		get
		{
			return TextureAtlas;
		}
	}

	public string MeshName;

	public string MeshTag;

	public bool ReceiveShadows;

	public bool CastShadows;

	public UnityEngine.Material Material;

	public TextureAtlas TextureAtlas;

	/// <summary>
	/// These indices are mutable statics, and each must keep matching the position of its layer in
	/// the array built by CreateLayers.
	/// </summary>
	public static int WaterIndex = 1;

	public static int AlphaCutIndex = 2;

	public static int TransparentIndex = 3;

	public static int ModelsIndex = 4;

	public static int GrassIndex = 5;

	public static int LeavesIndex = 6;

	public static int DecalsIndex = 7;

	public static int TerrainIndex = 8;

	public static int MESH_COLORCUBE = 9;

	public static int SpareIndex = 10;

	public static bool DebugStabilityOn;

	/// <summary>
	/// On a dedicated server Material stays null, so only the names, flags and atlas are usable
	/// there. Otherwise the atlas supplies the main diffuse texture plus the normal and mask maps.
	/// </summary>
	public AtlasRegistry(string _meshName, string _meshTag, bool _castShadows, bool _receiveShadows, string _shaderName, TextureAtlas _textureAtlas)
	{
		this.MeshName = _meshName;
		this.MeshTag = _meshTag;
		this.ReceiveShadows = _receiveShadows;
		this.CastShadows = _castShadows;
		this.TextureAtlas = _textureAtlas;
		if (!GameManager.IsDedicatedServer)
		{
			this.Material = new UnityEngine.Material(UnityEngine.Shader.Find(_shaderName));
			this.Material.mainTexture = _textureAtlas.diffuseTexture;
			this.Material.SetTexture("_BumpMap", _textureAtlas.normalTexture);
			this.Material.SetTexture("_MaskTex", _textureAtlas.maskTexture);
		}
	}

	/// <summary>
	/// Needs Layers built on a client, because it writes to each layer's Material. Only the opaque,
	/// terrain, cutout and models layers are switched, and turning the mode off restores the
	/// shaders they were created with.
	/// </summary>
	public static void SetDebugStability(bool _bOn)
	{
		if (_bOn)
		{
			Layers[OpaqueIndex].Material.shader = UnityEngine.Shader.Find("BlockDefender/Debug Stability");
			Layers[TerrainIndex].Material.shader = UnityEngine.Shader.Find("BlockDefender/Debug Stability");
			Layers[AlphaCutIndex].Material.shader = UnityEngine.Shader.Find("BlockDefender/Debug Stability");
			Layers[ModelsIndex].Material.shader = UnityEngine.Shader.Find("BlockDefender/Debug Stability");
		}
		else
		{
			Layers[OpaqueIndex].Material.shader = UnityEngine.Shader.Find("BlockDefender/VertexLit Opaque Surface Combined");
			Layers[TerrainIndex].Material.shader = UnityEngine.Shader.Find("BlockDefender/VertexLit Opaque Surface Combined");
			Layers[AlphaCutIndex].Material.shader = UnityEngine.Shader.Find("BlockDefender/VertexLit Cutout Surface Combined");
			Layers[ModelsIndex].Material.shader = UnityEngine.Shader.Find("BlockDefender/VertexLit Models Surface Combined");
		}
		AtlasRegistry.DebugStabilityOn = _bOn;
	}

	/// <summary>
	/// The atlas array must reach at least index 8, TerrainIndex. The reflective water preference
	/// is read only here, so a change applies only when the layers are rebuilt. Grass and decals
	/// cast no shadows, leaves receive none, and ColorCubes reuses the terrain atlas.
	/// </summary>
	public static void CreateLayers(TextureAtlas[] _textureAtlases)
	{
		AtlasRegistry.Layers = new AtlasRegistry[]
		{
			new AtlasRegistry("Opaque", "WorldMesh", true, true, "BlockDefender/VertexLit Opaque Surface Combined", _textureAtlases[AtlasRegistry.OpaqueIndex]),
			GamePrefs.GetBool(EnumGamePrefs.OptionsReflectiveWater) ? new AtlasRegistry("Water", "WorldMesh", true, true, "BlockDefender/VertexLit Water Surface Combined", _textureAtlases[AtlasRegistry.WaterIndex]) : new AtlasRegistry("Water", "WorldMesh", true, true, "BlockDefender/VertexLit Water Simple Surface Combined", _textureAtlases[AtlasRegistry.WaterIndex]),
			new AtlasRegistry("AlphaCut", "WorldMesh", true, true, "BlockDefender/VertexLit Cutout Surface Combined", _textureAtlases[AtlasRegistry.AlphaCutIndex]),
			new AtlasRegistry("Transparent", "WorldMesh", true, true, "BlockDefender/VertexLit Transparent Surface Combined", _textureAtlases[AtlasRegistry.TransparentIndex]),
			new AtlasRegistry("Models", "WorldMesh", true, true, "BlockDefender/VertexLit Models Surface Combined", _textureAtlases[AtlasRegistry.ModelsIndex]),
			new AtlasRegistry("Grass", "WorldMesh", false, true, "BlockDefender/VertexLit SwayingGrass Surface Combined", _textureAtlases[AtlasRegistry.GrassIndex]),
			new AtlasRegistry("Leaves", "WorldMesh", true, false, "BlockDefender/VertexLit SwayingLeaves Surface Combined", _textureAtlases[AtlasRegistry.LeavesIndex]),
			new AtlasRegistry("Decals", "WorldMesh", false, true, "BlockDefender/VertexLit Decals Surface Combined", _textureAtlases[AtlasRegistry.DecalsIndex]),
			new AtlasRegistry("Terrain", "WorldMesh", true, true, "BlockDefender/VertexLit Opaque Surface Combined", _textureAtlases[AtlasRegistry.TerrainIndex]),
			new AtlasRegistry("ColorCubes", "WorldMesh", true, true, "BlockDefender/VertexLit Colered Cube Surface Combined", _textureAtlases[AtlasRegistry.TerrainIndex])
		};
	}

	/// <summary>
	/// After this, reading Meshes or calling SetDebugStability needs a fresh CreateLayers.
	/// </summary>
	public static void ClearLayers()
	{
		AtlasRegistry.Layers = null;
	}
}
