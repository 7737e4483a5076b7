using System.IO;

/// <summary>
/// The server's game state, the seconds left of its round (or of the pause after it) and whether
/// building is free (cheat mode), so that a client's scoreboard, music and controls follow the server's.
/// </summary>
public class GameStatsPacket : NetPackage
{
	public GameStatsPacket()
	{
	}

	public GameStatsPacket(int _gameState, int _timeLimitThisRound, bool _cheatMode)
	{
		this.gameState = _gameState;
		this.timeLimitThisRound = _timeLimitThisRound;
		this.cheatMode = _cheatMode;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.GameStats;
	}

	public override void Read(BinaryReader _reader)
	{
		this.gameState = _reader.ReadSByte();
		this.timeLimitThisRound = _reader.ReadInt32();
		this.cheatMode = _reader.ReadBoolean();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write((sbyte)this.gameState);
		_writer.Write(this.timeLimitThisRound);
		_writer.Write(this.cheatMode);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		GameStats.Set(EnumGameStats.GameState, this.gameState);
		GameStats.Set(EnumGameStats.TimeLimitThisRound, this.timeLimitThisRound);
		GameStats.Set(EnumGameStats.IsCheatMode, this.cheatMode);
	}

	public override int GetSizeInBytes()
	{
		return 10;
	}

	public int gameState;
	public int timeLimitThisRound;
	public bool cheatMode;
}
