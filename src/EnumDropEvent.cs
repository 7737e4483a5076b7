/// <summary>
/// Events that lead to a drop: destroying, falling or harvesting something.
/// </summary>
public enum EnumDropEvent {
    Destroy, 
    Fall, 
    Harvest}
