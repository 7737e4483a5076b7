using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One entry per item id in list: ids below Block.MaxBlocks are the blocks' items, the ids above
/// are the items of items.xml; unused ids hold ItemUnknown.
/// </summary>
public class ItemClass
{
	public enum EnumCrosshairType
	{
		None,
		Plus,
		Crosshair,
		Gun
	}

	public static string PropSoundDestroy = "SoundDestroy";

	public static ItemClass[] list;

	private static Dictionary<string, ItemValue> nameToItem = new Dictionary<string, ItemValue>();

	public int itemID;

	public bool bCanHold = true;

	public DynamicProperties Properties = new DynamicProperties();

	public int MaxUseTimes;

	public int StackNumber = 64;

	public bool BreaksAfterUse;

	public float LifetimeOnDrop = 60f;

	public EnumCrosshairType CrosshairType = EnumCrosshairType.Plus;

	/// <summary>
	/// What a swing of the item does (the AttackRange, AttackDelay, DamageEntity and DamageBlock
	/// properties make it an attack); null for none.
	/// </summary>
	public ItemAction AttackAction;

	public ItemAction UseAction;

	protected bool bIsBlock;

	protected bool bIsGun;

	private string itemName;

	public static void InitStatic()
	{
		list = new ItemClass[Block.BlockCount];
		nameToItem.Clear();
		for (int i = 0; i < list.Length; i++)
		{
			list[i] = new ItemUnknown();
			list[i].itemID = i;
		}
	}

	/// <summary>
	/// Runs Init on every entry once blocks, items and siblings are known.
	/// </summary>
	public static void LateInitAll()
	{
		for (int i = 0; i < list.Length; i++)
		{
			list[i].Init();
		}
	}

	public static void Cleanup()
	{
		list = null;
		nameToItem.Clear();
	}

	/// <summary>
	/// Block item names resolve through Block.FindBlock, so every named instance of a block is
	/// found; an unknown name gives None.
	/// </summary>
	public static ItemValue GetItem(string _name)
	{
		ItemValue itemValue;
		if (nameToItem.TryGetValue(_name, out itemValue))
		{
			return itemValue;
		}
		BlockValue blockValue = Block.FindBlock(_name);
		return blockValue.Equals(BlockValue.Air) ? ItemValue.None : blockValue.ToItemValue();
	}

	public static void Register(ItemClass _item, string _name)
	{
		list[_item.itemID] = _item;
		_item.setItemName(_name);
		nameToItem[_name] = new ItemValue { type = _item.itemID };
	}

	public virtual void Init()
	{
		if (Properties.Values.ContainsKey("Stacknumber"))
		{
			int.TryParse(Properties.Values["Stacknumber"], out StackNumber);
		}
		if (Properties.Values.ContainsKey("DegradationMax"))
		{
			int.TryParse(Properties.Values["DegradationMax"], out MaxUseTimes);
		}
		if (Properties.Values.ContainsKey("DegradationBreaksAfter"))
		{
			bool.TryParse(Properties.Values["DegradationBreaksAfter"], out BreaksAfterUse);
		}
		if (Properties.Values.ContainsKey("AttackRange"))
		{
			ItemActionAttack attack = new ItemActionAttack();
			float.TryParse(Properties.Values["AttackRange"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out attack.Range);
			if (Properties.Values.ContainsKey("AttackDelay"))
				float.TryParse(Properties.Values["AttackDelay"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out attack.Delay);
			if (Properties.Values.ContainsKey("DamageEntity"))
				int.TryParse(Properties.Values["DamageEntity"], out attack.DamageEntity);
			if (Properties.Values.ContainsKey("DamageBlock"))
				float.TryParse(Properties.Values["DamageBlock"], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out attack.DamageBlock);
			AttackAction = attack;
		}
		if (Properties.Values.ContainsKey("CanHold"))
		{
			bool.TryParse(Properties.Values["CanHold"], out bCanHold);
		}
	}

	public void setItemName(string _name)
	{
		itemName = _name;
	}

	public string GetItemName()
	{
		return itemName;
	}

	/// <summary>
	/// A block's item is named after the block's name for that instance.
	/// </summary>
	public string GetItemName(ItemValue _itemValue)
	{
		if (bIsBlock && Block.Blocks[itemID].HasTextureInstance(_itemValue.blockinst))
		{
			return Block.Blocks[itemID].GetTextureName(_itemValue.blockinst);
		}
		return itemName;
	}

	public bool IsBlock()
	{
		return bIsBlock;
	}

	public void SetBlock()
	{
		bIsBlock = true;
	}

	public bool IsGun()
	{
		return bIsGun;
	}

	/// <summary>
	/// How the focused block is outlined while this item is held; guns outline none.
	/// </summary>
	public virtual RenderCubeType GetFocusType(ItemInventoryData _data)
	{
		return bIsGun ? RenderCubeType.None : RenderCubeType.FullBlockBothSides;
	}

	/// <summary>
	/// Tools work on the block they point into; blocks are placed in front of it.
	/// </summary>
	public virtual bool IsFocusBlockInside()
	{
		return !IsBlock();
	}

	/// <summary>
	/// An item that uses the mouse wheel takes the turn here (true); a plain item leaves it to
	/// the toolbelt.
	/// </summary>
	public virtual bool ConsumeScrollWheel(ItemInventoryData _data, float _scrollWheelInput)
	{
		return false;
	}

	/// <summary>
	/// What the held item draws on the HUD at the corner (x, y); a plain item draws nothing.
	/// </summary>
	public virtual void OnHUD(ItemInventoryData _data, int _x, int _y)
	{
	}

	/// <summary>
	/// What the held item draws over the screen (a scope); a plain item draws nothing.
	/// </summary>
	public virtual void OnScreenOverlay(ItemInventoryData _data)
	{
	}

	/// <summary>
	/// A gun reloads from its attack.
	/// </summary>
	public virtual bool CanReload(ItemActionData _actionData)
	{
		return IsGun();
	}

	public virtual void ExecuteAttackAction(ItemInventoryData _data, bool _bReleased)
	{
		if (AttackAction != null)
			AttackAction.ExecuteAction(_data.attackActionData, _bReleased);
	}

	public virtual void ExecuteUseAction(ItemInventoryData _data, bool _bReleased)
	{
		if (UseAction != null)
			UseAction.ExecuteAction(_data.useActionData, _bReleased);
	}

	/// <summary>
	/// The held item was activated: the holder's arm moves here and on the other clients.
	/// </summary>
	public virtual void OnHoldingItemActivated(ItemInventoryData _data)
	{
		_data.holdingEntity.world.GetGameManager().SimpleRPC(_data.holdingEntity.entityId, SimpleRPCType.OnActivateItem, false, _data.holdingEntity.world.IsEditor());
	}

	public bool CanHold()
	{
		return bCanHold;
	}

	public virtual bool CanDrop()
	{
		return true;
	}

	public bool CanStack()
	{
		return StackNumber > 1;
	}

	public float GetLifetimeOnDrop()
	{
		return LifetimeOnDrop;
	}

	public EnumCrosshairType GetCrosshairType()
	{
		return CrosshairType;
	}
}
