/*
 * Contract for filling a chunk's terrain from world data and a random generator.
 */
using System;

public interface ITerrainGenerator {
  void GenerateTerrain (World worldData, Chunk chunk, System.Random _random);
}
