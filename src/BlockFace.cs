/// <summary>
/// Six block faces stored as bytes 0 to 5, None as 255, four aliases.
/// </summary>
public enum BlockFace : byte {
    Top, 
    Bottom, 
    North, 
    West, 
    South, 
    East, 
    None = 255,
    Sides = North, Beside = West, Fwd = South, Other = East}
