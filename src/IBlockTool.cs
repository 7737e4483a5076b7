/// <summary>
/// Tool driven by player input: key checks on a ray hit, scroll, attack and use actions, and debug
/// text.
/// </summary>
public interface IBlockTool {
    void CheckKeys(WorldRayHitInfo _hitInfo);
    bool ConsumeScrollWheel(ItemInventoryData _data, float _scrollWheelInput);
    bool ExecuteAttackAction(ItemInventoryData _data, bool _bReleased);
    void ExecuteUseAction(ItemInventoryData _data, bool _bReleased);
    string GetDebugOutput();
}
