/*
 * Loads the game's static tables as start-up does, then checks the loaders against inline XML.
 * Init either forces WorldStaticData.Init or lets it skip, and Xml wraps a string in a TextAsset
 * so BlockLoader, RecipesFromXml and LootFromXml can read it without data files. Tests that add
 * blocks to the static tables end with Init(true), so the next test sees the data files again.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The static data as the game loads it at start-up, and the rules the loaders rest on. Block,
// item and loot tables are static: tests that touch them share the "StaticData" collection.
[Collection("StaticData")]
public class StaticDataTests
{
	/// <summary>
	/// With _bForce true, every table is rebuilt. With false, tables that are already loaded are
	/// kept.
	/// </summary>
	static void Init(bool _bForce)
	{
		WorldStaticData.Init(_bForce, new Texture2D[9], new Texture2D[9], null);
	}

	static XmlFile Xml(string _text)
	{
		return new XmlFile(new TextAsset(_text));
	}

	[Fact]
	public void StartUpLoadsEveryTableFromTheDataFiles()
	{
		Init(true);
		// FindBlock returns a value whose Type indexes Block.Blocks, so the type checks show which
		// class the loader made for each named block.
		Assert.IsType<BasicBlock>(Block.Blocks[Block.FindBlock("stone").Type]);
		Assert.IsType<DoorBlock>(Block.Blocks[Block.FindBlock("door").Type]);
		Assert.IsType<TorchBlock>(Block.Blocks[Block.FindBlock("torch").Type]);
		Assert.Equal("water", Block.Blocks[Block.FindBlock("water").Type].Material.Material);
		Assert.True(Block2.GetBlockByName("water").IsLiquid);
		Assert.Equal(Block.FindBlock("dirt"), Block.Blocks[Block.FindBlock("farmland").Type].SiblingBlockValue);
		ItemValue stick = ItemClass.GetItem("stick");
		Assert.Equal("stick", ItemClass.list[stick.type].GetItemName(stick));
		// The item list is indexed by the stone block's type and yields the stone item's name.
		Assert.Equal("stone", ItemClass.list[Block.FindBlock("stone").Type].GetItemName(ItemClass.GetItem("stone")));
		Assert.Contains(CraftingManager.GetRecipes(), r => r.GetName() == "planks" && r.count == 4);
		Assert.Equal(2, LootContainer.lootList[1].minCount);
		Assert.Equal("zombie01", EntityClass.list[1].entityClassName);
		Assert.Equal(3, EntityGroups.list["ZombiesAll"].Count);

		// A second Init without force keeps what is loaded and says so.
		Block stone = Block.Blocks[1];
		// Console output is captured to see the message Init logs when it skips, and the old
		// writer is restored in finally.
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			Init(false);
		}
		finally
		{
			Console.SetOut(old);
		}
		Assert.Contains("WorldStaticData.Init() was already done", log.ToString());
		// The same instance shows the tables were kept, and NotSame after a forced Init shows they
		// were rebuilt.
		Assert.Same(stone, Block.Blocks[1]);
		Init(true);
		Assert.NotSame(stone, Block.Blocks[1]);
	}

	[Fact]
	public void ClassTokenGivesTheClassOfTheTable()
	{
		DefaultClassFactory factory = new DefaultClassFactory();
		Assert.IsType<DoorBlock>(factory.CreateInstance("GjQ3OzMcNzcq"));
		Assert.IsType<ExplosiveBlock>(factory.CreateInstance("GjQ3OzMVMTY9"));
		// A plain class name is not a token, so the factory returns null rather than throwing.
		Assert.Null(factory.CreateInstance("DoorBlock"));
		// StatefulBlock is abstract: its token is in the table but cannot be made.
		Exception e = Assert.Throws<Exception>(() => factory.CreateInstance("GjQ3OzMbKjcoKw=="));
		Assert.Contains("not found", e.Message);
	}

	[Fact]
	public void BlockPropertiesAndDropsAreParsed()
	{
		Init(true);
		BlockLoader.CreateBlocks(Xml("<blocks><block id='100' name='testPlant'>" +
			"<property name='Class' value='GjQ3OzMaOSo6PTw='/><property name='Material' value='plant'/>" +
			"<property name='CanPickup' value='true' param1='stick'/><property name='LightValue' value='0.5'/>" +
			"<property name='Tag' value='GrowablePlant'/><property name='Texture' value='1,2,3,4,5,6'/>" +
			"<drop event='Harvest' name='stick' count='2,3' prob='0.5'/></block></blocks>"));
		Block block = Block.Blocks[100];
		Assert.Equal("testPlant", block.GetBlockName());
		Assert.True(block.CanPickup);
		Assert.Equal("stick", block.PickupItemName);
		// A LightValue of 0.5 is stored in the LightValues table as 7.
		Assert.Equal(7, Block.LightValues[100]);
		Assert.True(block.HasTag(BlockTags.GrowablePlant));
		Assert.False(block.IsSolid);
		Assert.True(block.HasDrops(EnumDropEvent.Harvest));
		Assert.False(block.HasDrops(EnumDropEvent.Destroy));
		// South picks 5, the fifth of the six listed texture ids.
		Assert.Equal(5, block.GetTextureId(new BlockValue { Type = 100 }, BlockFace.South));
		// Without CanPickup the loader writes false, so Init finds the key.
		BlockLoader.CreateBlocks(Xml("<blocks><block id='101' name='plain'><property name='Material' value='stone'/></block></blocks>"));
		Assert.False(Block.Blocks[101].CanPickup);
		// Without a Class property, the loader makes a plain Block.
		Assert.Equal(typeof(Block), Block.Blocks[101].GetType());
		// Blocks 100 and 101 stay in the static table until a forced Init reloads the data files.
		Init(true);
	}

	[Fact]
	public void LoadersRejectWhatTheyCannotResolve()
	{
		Init(true);
		// An unresolved class token or material fails the whole load, and the message names the
		// block or the material.
		Exception e = Assert.Throws<Exception>(() => BlockLoader.CreateBlocks(Xml("<blocks><block id='102' name='bad'><property name='Class' value='NoSuchToken'/></block></blocks>")));
		Assert.Contains("bad", e.Message);
		e = Assert.Throws<Exception>(() => BlockLoader.CreateBlocks(Xml("<blocks><block id='103' name='badMat'><property name='Material' value='cheese'/></block></blocks>")));
		Assert.Contains("cheese", e.Message);
		// The recipe and loot loaders also throw for names they cannot resolve, and the name
		// appears in the message.
		e = Assert.Throws<Exception>(() => RecipesFromXml.LoadRecipies(Xml("<recipes><recipe name='nothing'/></recipes>")));
		Assert.Contains("nothing", e.Message);
		e = Assert.Throws<Exception>(() => LootFromXml.LoadLootContainers(Xml("<lootcontainers><lootcontainer id='2'><item name='nothing'/></lootcontainer></lootcontainers>")));
		Assert.Contains("nothing", e.Message);
		// The tables go back to the data files for the tests that follow.
		Init(true);
	}
}
