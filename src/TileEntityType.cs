/*
 * Tile entity kinds stored as int. Value 2 is skipped, so MobSpawner is 3 and the members after it
 * count up from there.
 */
using System.Runtime.CompilerServices;

public enum TileEntityType : int
{
  None,
  Brick,
  MobSpawner = 3,
  Waypoint,
  Loot,
  ItemSpawner,
  Music
}
