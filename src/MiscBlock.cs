/// <summary>
/// A block of the class table for miscellaneous items; all its behaviour comes from its data.
/// </summary>
public class MiscBlock : Block
{
}
