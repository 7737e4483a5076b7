using System;

/// <summary>
/// An item id with its block instance and wear. A struct, so copies never share state; the
/// default value is None (type 0).
/// </summary>
public struct ItemValue : IEquatable<ItemValue>
{
	public static readonly ItemValue None = default(ItemValue);

	public int type;

	public byte blockinst;

	public int usetimes;

	public ItemValue(int _rawData)
	{
		type = 0;
		blockinst = 0;
		usetimes = 0;
		rawData = (uint)_rawData;
	}

	/// <summary>
	/// Bits 0-15 type, 16-19 block instance, 20-31 use count.
	/// </summary>
	public uint rawData
	{
		get { return (uint)(type & 0xFFFF) | (uint)(blockinst & 0xF) << 16 | (uint)(usetimes & 0xFFF) << 20; }
		set
		{
			type = (int)(value & 0xFFFF);
			blockinst = (byte)((value >> 16) & 0xF);
			usetimes = (int)(value >> 20);
		}
	}

	public BlockValue ToBlockValue()
	{
		return new BlockValue { Type = type, Meta = blockinst };
	}

	public bool Equals(ItemValue _other)
	{
		return type == _other.type && blockinst == _other.blockinst && usetimes == _other.usetimes;
	}

	public override bool Equals(object _obj)
	{
		return _obj is ItemValue && Equals((ItemValue)_obj);
	}

	public override int GetHashCode()
	{
		return (int)rawData;
	}

	public override string ToString()
	{
		return type + "/" + blockinst + "/" + usetimes;
	}
}
