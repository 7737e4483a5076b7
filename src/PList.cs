using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// A list that saves itself: a version byte, the count, then each element as writeElement and
/// readElement (given the saved version) say.
/// </summary>
public class PList<T> : List<T>
{
	protected Action<BinaryWriter, T> writeElement;

	protected Func<BinaryReader, uint, T> readElement;

	private uint saveVersion;

	public PList(uint _saveVersion)
	{
		saveVersion = _saveVersion;
	}

	public void Write(BinaryWriter _bw)
	{
		_bw.Write((byte)saveVersion);
		_bw.Write(Count);
		foreach (T element in this)
		{
			writeElement(_bw, element);
		}
	}

	public void Read(BinaryReader _br)
	{
		Clear();
		uint version = _br.ReadByte();
		int count = _br.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			Add(readElement(_br, version));
		}
	}
}
