using System.IO;
using UnityEngine;

/// <summary>
/// What a client's world needs from the server's when the client enters the game: the world time
/// and the day length (minutes) that the clock runs on, so both clocks agree.
/// </summary>
public class NetPackageWorldInfo : NetPackage
{
	public ulong worldTime;
	public int dayNightLength;

	public NetPackageWorldInfo()
	{
	}

	public NetPackageWorldInfo(ulong _worldTime, int _dayNightLength)
	{
		worldTime = _worldTime;
		dayNightLength = _dayNightLength;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.WorldInfo;
	}

	public override void Read(BinaryReader _reader)
	{
		worldTime = _reader.ReadUInt64();
		dayNightLength = _reader.ReadInt32();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write(worldTime);
		_writer.Write(dayNightLength);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		if (_world == null)
		{
			return;
		}
		GamePrefs.Set(EnumGamePrefs.DayNightLength, dayNightLength);
		_world.worldTicks = new TickAccumulator(24000f / (60f * Mathf.Max(1, dayNightLength)));
		_world.worldTime = worldTime;
		Debug.Log("World time " + worldTime + ", day length " + dayNightLength + " min");
	}

	public override int GetSizeInBytes()
	{
		return 16;
	}
}
