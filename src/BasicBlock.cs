/// <summary>
/// A plain block of the class table; all its behaviour comes from its data.
/// </summary>
public class BasicBlock : Block
{
}
