/*
 * Byte-stored spawn choice: none, friend, spawn point or random.
 */
using System;

public enum SpawnTypSelected : byte
{
  None,
  Friend,
  SpawnPoint,
  Random
}
