/// <summary>
/// Game message kinds: local plain text, kills, joins, leaves and team changes.
/// </summary>
public enum EnumGameMessages {
    PlaintextLocal, 
    EntityWasKilled, 
    JoinedGame, 
    LeftGame, 
    ChangedTeam}
