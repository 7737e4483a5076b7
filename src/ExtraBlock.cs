/// <summary>
/// A block of the class table for extra items; all its behaviour comes from its data.
/// </summary>
public class ExtraBlock : Block
{
}
