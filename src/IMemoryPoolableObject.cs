/// <summary>
/// Poolable object that must provide a parameterless Reset method.
/// </summary>
public interface IMemoryPoolableObject {
    void Reset();
}
