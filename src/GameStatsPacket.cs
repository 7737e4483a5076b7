using System.IO;

/// <summary>
/// The server's game state and the seconds left of its round (or of the pause after it), so
/// that a client's scoreboard, music and controls follow the server's.
/// </summary>
public class GameStatsPacket : NetPackage
{
	public GameStatsPacket()
	{
	}

	public GameStatsPacket(int _gameState, int _timeLimitThisRound)
	{
		this.gameState = _gameState;
		this.timeLimitThisRound = _timeLimitThisRound;
	}

	public override NetPacketType GetPacketId()
	{
		return NetPacketType.GameStats;
	}

	public override void Read(BinaryReader _reader)
	{
		this.gameState = (int)_reader.ReadSByte();
		this.timeLimitThisRound = _reader.ReadInt32();
	}

	public override void Write(BinaryWriter _writer)
	{
		base.Write(_writer);
		_writer.Write((sbyte)this.gameState);
		_writer.Write(this.timeLimitThisRound);
	}

	public override void Process(World _world, INetConnectionCallbacks _netConnectionCallback)
	{
		GameStats.Set(EnumGameStats.GameState, this.gameState);
		GameStats.Set(EnumGameStats.TimeLimitThisRound, this.timeLimitThisRound);
	}

	public override int GetSizeInBytes()
	{
		return 9;
	}

	public int gameState;
	public int timeLimitThisRound;
}
