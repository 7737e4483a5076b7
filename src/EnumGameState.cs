/// <summary>
/// Game lifecycle states; Off is -1, so Loading at zero is the default.
/// </summary>
public enum EnumGameState {
    Off = -1, 
    Loading, 
    Running, 
    Over}
