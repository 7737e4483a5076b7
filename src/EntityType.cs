/// <summary>
/// Broad entity kinds, where Unknown is zero and therefore the default value.
/// </summary>
public enum EntityType {
    Unknown, 
    Player, 
    Zombie, 
    Animal}
