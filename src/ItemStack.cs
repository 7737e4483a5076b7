using System;
using System.IO;

/// <summary>
/// A count of one item value. A struct, so slot arrays start out Empty and assignments copy.
/// </summary>
public struct ItemStack : IEquatable<ItemStack>
{
	public static readonly ItemStack Empty = default(ItemStack);

	public ItemValue itemValue;

	public int count;

	public ItemStack(ItemValue _itemValue, int _count)
	{
		itemValue = _itemValue;
		count = _count;
	}

	public ItemValue ItemValue
	{
		get { return itemValue; }
		set { itemValue = value; }
	}

	public int Count
	{
		get { return count; }
		set { count = value; }
	}

	public bool IsEmpty()
	{
		return count <= 0 || itemValue.Equals(ItemValue.None);
	}

	/// <summary>
	/// True when _count more fit on this stack.
	/// </summary>
	public bool CanStackWith(int _count)
	{
		ItemClass itemClass = ItemClass.list[itemValue.type];
		return itemClass.CanStack() && count + _count <= itemClass.StackNumber;
	}

	/// <summary>
	/// True when the whole of _other fits on this stack.
	/// </summary>
	public bool CanStackWith(ItemStack _other)
	{
		return !IsEmpty() && itemValue.Equals(_other.itemValue) && CanStackWith(_other.count);
	}

	public ItemStack Clone()
	{
		return this;
	}

	public static ItemStack[] Clone(ItemStack[] _stacks)
	{
		return CloneItemStack(_stacks);
	}

	public static ItemStack[] CloneItemStack(ItemStack[] _stacks)
	{
		return CloneItemStack(_stacks, 0, _stacks.Length);
	}

	public static ItemStack[] CloneItemStack(ItemStack[] _stacks, int _start, int _length)
	{
		ItemStack[] array = new ItemStack[_length];
		Array.Copy(_stacks, _start, array, 0, _length);
		return array;
	}

	public ItemStack Read(BinaryReader _br)
	{
		itemValue.rawData = _br.ReadUInt32();
		count = _br.ReadInt16();
		return this;
	}

	public void Write(BinaryWriter _bw)
	{
		_bw.Write(itemValue.rawData);
		_bw.Write((short)count);
	}

	public bool Equals(ItemStack _other)
	{
		return count == _other.count && itemValue.Equals(_other.itemValue);
	}

	public override bool Equals(object _obj)
	{
		return _obj is ItemStack && Equals((ItemStack)_obj);
	}

	public override int GetHashCode()
	{
		return itemValue.GetHashCode() * 31 + count;
	}
}
