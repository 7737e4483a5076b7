/// <summary>
/// Who a batch of packages goes to: ChunkObserver is the client whose player observes the chunks.
/// </summary>
public enum NetPackageDestination
{
    ChunkObserver
}
