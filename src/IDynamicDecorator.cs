/*
 * Decorates one chunk of a world, given a world decorator and a supplied random source.
 */
using System;

public interface IDynamicDecorator {
    void DecorateChunk(World _world, Chunk _chunk, IWorldDecorator _decoPossible, System.Random _random);
}
