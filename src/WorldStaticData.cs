/*
 * Loads and releases the game's static world data in a fixed order. Init runs once unless forced.
 * It sets up noise and materials, then builds the model atlas and eight block atlases from XML
 * descriptors, each with its matching diffuse and normal textures. It registers these as layers,
 * loads blocks, items, recipes, loot and entity data, and logs the time taken. Cleanup releases
 * the registries and atlases and clears the flag so Init can load again.
 */
using UnityEngine;

public class WorldStaticData
{
	/// <summary>
	/// Set only on the last step of Init and cleared by Cleanup, so an exception partway through
	/// Init leaves it false.
	/// </summary>
	private static bool bInitialized;

	public static void Init(bool _bForce, Texture2D[] _texturesDiffuse, Texture2D[] _texturesNormal, Texture2D _textureCracks)
	{
		// _bForce skips this check and reruns the whole load.
		if (!_bForce && bInitialized)
		{
			Debug.Log("WorldStaticData.Init() was already done");
			return;
		}
		MicroStopwatch microStopwatch = new MicroStopwatch();
		NoiseManager.InitStatic();
		MaterialsFromXml.CreateMaterials(new XmlFile("materials"));
		TextureAtlasExternalModels textureAtlasExternalModels = new TextureAtlasExternalModels();
		// Each texture array is indexed by AtlasRegistry's per-layer constants, so it must have an
		// entry at every index used below.
		textureAtlasExternalModels.LoadModels(_texturesDiffuse[AtlasRegistry.ModelsIndex], _texturesNormal[AtlasRegistry.ModelsIndex]);
		TextAsset obj = Resources.Load("Textures/Atlases/ta_opaquexml") as TextAsset;
		TextureAtlasBlocks textureAtlasBlocks = new TextureAtlasBlocks();
		textureAtlasBlocks.LoadTextureAtlas(new XmlFile(obj), _texturesDiffuse[AtlasRegistry.OpaqueIndex], _texturesNormal[AtlasRegistry.OpaqueIndex], _textureCracks);
		obj = Resources.Load("Textures/Atlases/ta_waterxml") as TextAsset;
		TextureAtlasBlocks textureAtlasBlocks2 = new TextureAtlasBlocks();
		textureAtlasBlocks2.LoadTextureAtlas(new XmlFile(obj), _texturesDiffuse[AtlasRegistry.WaterIndex], _texturesNormal[AtlasRegistry.WaterIndex], _textureCracks);
		obj = Resources.Load("Textures/Atlases/ta_cutoutxml") as TextAsset;
		TextureAtlasBlocks textureAtlasBlocks3 = new TextureAtlasBlocks();
		textureAtlasBlocks3.LoadTextureAtlas(new XmlFile(obj), _texturesDiffuse[AtlasRegistry.AlphaCutIndex], _texturesNormal[AtlasRegistry.AlphaCutIndex], _textureCracks);
		obj = Resources.Load("Textures/Atlases/ta_grassxml") as TextAsset;
		TextureAtlasBlocks textureAtlasBlocks4 = new TextureAtlasBlocks();
		textureAtlasBlocks4.LoadTextureAtlas(new XmlFile(obj), _texturesDiffuse[AtlasRegistry.GrassIndex], _texturesNormal[AtlasRegistry.GrassIndex], _textureCracks);
		obj = Resources.Load("Textures/Atlases/ta_leavesxml") as TextAsset;
		TextureAtlasBlocks textureAtlasBlocks5 = new TextureAtlasBlocks();
		textureAtlasBlocks5.LoadTextureAtlas(new XmlFile(obj), _texturesDiffuse[AtlasRegistry.LeavesIndex], _texturesNormal[AtlasRegistry.LeavesIndex], _textureCracks);
		obj = Resources.Load("Textures/Atlases/ta_transparentxml") as TextAsset;
		TextureAtlasBlocks textureAtlasBlocks6 = new TextureAtlasBlocks();
		textureAtlasBlocks6.LoadTextureAtlas(new XmlFile(obj), _texturesDiffuse[AtlasRegistry.TransparentIndex], _texturesNormal[AtlasRegistry.TransparentIndex], _textureCracks);
		obj = Resources.Load("Textures/Atlases/ta_decalsxml") as TextAsset;
		TextureAtlasBlocks textureAtlasBlocks7 = new TextureAtlasBlocks();
		textureAtlasBlocks7.LoadTextureAtlas(new XmlFile(obj), _texturesDiffuse[AtlasRegistry.DecalsIndex], _texturesNormal[AtlasRegistry.DecalsIndex], _textureCracks);
		obj = Resources.Load("Textures/Atlases/ta_terrainxml") as TextAsset;
		TextureAtlasBlocks textureAtlasBlocks8 = new TextureAtlasBlocks();
		textureAtlasBlocks8.LoadTextureAtlas(new XmlFile(obj), _texturesDiffuse[AtlasRegistry.TerrainIndex], _texturesNormal[AtlasRegistry.TerrainIndex], _textureCracks);
		// Array order differs from loading order: the transparent atlas comes fourth and the model
		// atlas fifth. CreateLayers receives them in this array order.
		TextureAtlas[] atlasList = new TextureAtlas[9]
		{
			textureAtlasBlocks,
			textureAtlasBlocks2,
			textureAtlasBlocks3,
			textureAtlasBlocks6,
			textureAtlasExternalModels,
			textureAtlasBlocks4,
			textureAtlasBlocks5,
			textureAtlasBlocks7,
			textureAtlasBlocks8
		};
		AtlasRegistry.CreateLayers(atlasList);
		// Blocks are created before items are made from them. The items file is read next, and
		// only then are block siblings linked and items late-initialized.
		Block.InitBlocks();
		BlockLoader.CreateBlocks(new XmlFile("blocks"));
		ItemClass.InitStatic();
		ItemsFromXml.CreateItemsFromBlocks();
		ItemsFromXml.CreateItems(new XmlFile("items"));
		Block.InitAllSiblings();
		ItemClass.LateInitAll();
		// Recipes come from a file path under the game's Data/Config folder, while the other XML
		// sources are opened by bare name.
		RecipesFromXml.LoadRecipies(new XmlFile(GameUtils.GetGameDir("Data/Config"), "recipes.xml"));
		LootContainer.InitStatic();
		LootFromXml.LoadLootContainers(new XmlFile("loot"));
		EntityClassesFromXml.LoadEntityClasses(new XmlFile("entityclasses"));
		EntityGroupsFromXml.LoadEntityGroups(new XmlFile("entitygroups").XmlDoc);
		EntitySpawnerClassesFromXml.LoadEntitySpawnerClasses(new XmlFile("spawning").XmlDoc);
		EntityFactory.InitStatic();
		bInitialized = true;
		// Elapsed time is logged in milliseconds with three decimals.
		Debug.Log(string.Format("WorldStaticData.Init() needed {0:F3}ms", GameUtils.ToFloat(microStopwatch.ElapsedMilliseconds)));
	}

	public static void Cleanup()
	{
		Block.ClearBlocks();
		ItemClass.Cleanup();
		LootContainer.Cleanup();
		NoiseManager.Cleanup();
		CraftingManager.Cleanup();
		// Each layer's atlas is cleaned through the registry before the layer list is cleared,
		// because clearing first would drop the references.
		foreach (AtlasRegistry registry in AtlasRegistry.Layers)
		{
			registry.TextureAtlas.Cleanup();
		}
		AtlasRegistry.ClearLayers();
		EntityFactory.Cleanup();
		// Resetting the flag lets the next Init call run in full without _bForce.
		bInitialized = false;
	}
}
