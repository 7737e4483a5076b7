/// <summary>
/// Numbered block tags 0 to 3, with None as zero, the default value.
/// </summary>
public enum BlockTags {
    None = 0, 
    GrowablePlant = 1, 
    Door = 2, 
    Window = 3}
