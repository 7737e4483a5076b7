/// <summary>
/// Byte-sized simple RPC kinds with one member, OnActivateItem, whose value is zero.
/// </summary>
public enum SimpleRPCType : byte
{
  OnActivateItem
}
