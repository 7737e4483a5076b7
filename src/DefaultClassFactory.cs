/*
 * Supplies the concrete lookup table for ClassFactoryBase, so CreateInstance can turn a name
 * string into a new instance of one of the listed block classes.
 */
using System.Xml.Serialization;

public class DefaultClassFactory : ClassFactoryBase
{
    public DefaultClassFactory() { }

    /// <summary>
    /// Entries must alternate strictly: a block Type, then the char array holding its encoded name,
    /// which CreateInstance passes to GameUtils.DecodeName before comparing it with the requested
    /// name. A new entry must add both halves in that order, because a lone Type or name shifts
    /// every later pair and breaks the lookup for each of them. Each listed type needs a public
    /// parameterless constructor, since Activator.CreateInstance builds it.
    /// </summary>
    private static object[] classTable = { typeof(BasicBlock), "GjQ3OzMaOSo6PTw=".ToCharArray(), typeof(StatefulBlock), "GjQ3OzMbKjcoKw==".ToCharArray(), typeof(TimedSwitchBlock), "GjQ3OzMbKjcoKxo0LT06PSoqIQ==".ToCharArray(), typeof(SlidingBlock), "GjQ3OzMbKjcoKxs3KjY=".ToCharArray(), typeof(SugarCaneBlock), "GjQ3OzMbKjcoKx8qNy82".ToCharArray(), typeof(SlowTimedSwitchBlock), "GjQ3OzMbKjcoKwg3LDksNz0=".ToCharArray(), typeof(MiscBlock), "GjQ3OzMcOTU5Pz0=".ToCharArray(), typeof(UnsupportedBlock), "GjQ3OzMcPTk8Pyo5Kys=".ToCharArray(), typeof(DoorBlock), "GjQ3OzMcNzcq".ToCharArray(), typeof(ProximityBlock), "GjQ3OzMeOSo1NDk2PA==".ToCharArray(), typeof(ExtraBlock), "GjQ3OzMfKjcvMTY/".ToCharArray(), typeof(WebBlock), "GjQ3OzMQOSE=".ToCharArray(), typeof(BouncePadBlock), "GjQ3OzMSLTUoCDk8".ToCharArray(), typeof(FullBlock), "GjQ3OzMUOTw8PSo=".ToCharArray(), typeof(MetaBlockBase), "GjQ3OzMUMSktMTw=".ToCharArray(), typeof(FlowingLiquidBlock), "GjQ3OzMUMSktMTwVNy4xNj8=".ToCharArray(), typeof(ExtendedFlowBlock), "GjQ3OzMUMSktMTwVNy4xNj8aLTszPSw=".ToCharArray(), typeof(LiquidSpreadBlock), "GjQ3OzMUMSktMTwLLDksMTs=".ToCharArray(), typeof(LootContainerBlock), "GjQ3OzMUNzcs".ToCharArray(), typeof(ExplosiveBlock), "GjQ3OzMVMTY9".ToCharArray(), typeof(TileEntityBlock), "GjQ3OzMVNzoLKDkvNj0q".ToCharArray(), typeof(EmptyTileEntityBlock), "GjQ3OzMVLSsxOw==".ToCharArray(), typeof(DependentBlock), "GjQ3OzMLMTo0MTY/Cj01Ny49".ToCharArray(), typeof(SpawnPointBlock), "GjQ3OzMLND09KDE2Pxo5Pw==".ToCharArray(), typeof(ParticleBlock), "GjQ3OzMIOSosMTs0PQ==".ToCharArray(), typeof(SpikeTrapBlock), "GjQ3OzMLKDEzPSs=".ToCharArray(), typeof(UnsupportedBlock2), "GjQ3OzMMOTQ0Pyo5Kys=".ToCharArray(), typeof(DelayedExplosiveBlock), "GjQ3OzMMFgw=".ToCharArray(), typeof(TorchBlock), "GjQ3OzMMNyo7MA==".ToCharArray(), typeof(TreeTrunkBlock), "GjQ3OzMMKi02Mw==".ToCharArray()};
    protected override object[] getTable() { return classTable; }
}
