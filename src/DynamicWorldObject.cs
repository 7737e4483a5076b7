/// <summary>
/// Abstract base whose subclasses decorate chunks, load and save per world, look up T values by
/// name, and build bounding boxes.
/// </summary>
public abstract class DynamicWorldObject<T>: IDynamicDecorator
{
    public abstract void DecorateChunk (World _world, Chunk _chunk, IWorldDecorator _decoPossible, System.Random _random);

    public abstract bool Load (World _world, string _path, string _levelName);

    public abstract bool Save (World _world);

    public abstract T Get (string _name);

    public abstract void CreateBoundingBoxes();
}
