/*
 * Contract for decorating a chunk and for reading or setting whether decoration is allowed at each
 * (x, z) position.
 */
using System;

public interface IWorldDecorator {
  void Decorate (World _world, Chunk chunk, System.Random _Random);
  EnumDecoAllowed GetDecoAllowedAt (int x, int z);
  void SetDecoAllowedAt (int x, int z, EnumDecoAllowed _newVal);
}
