/*
 * Drives block updates for a world each game tick. On a host (not remote), Tick first drains
 * scheduled ticks that are due, then pokes random blocks in a random subset of active chunks. On
 * any side it also random-ticks blocks around the player. Scheduled ticks live in two collections
 * that must stay the same size: a set for duplicate checks and a sorted list that is read from the
 * front. ScheduleBlockTick fills them and ProcessScheduledTicks drains them, re-checking that the
 * block still has the expected type before calling its OnBlockAdded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlockTickManager
{
	public bool InstantUpdates;
	private int randomSeed;
	private World world;
	private bool tickEvenChunks;
	/// <summary>
	/// Each pending tick is a key with a null value; ProcessScheduledTicks always reads the entry
	/// at index 0.
	/// </summary>
	private SortedList scheduledTicksSorted = new SortedList(new TickTimeComparer());
	private HashSet<ScheduledBlockTick> scheduledTicksSet = new HashSet<ScheduledBlockTick>();
	
	public BlockTickManager(World _world)
	{
		world = _world;
		// Seeds the generator that tickBlocks steps through to pick block columns.
		randomSeed = new System.Random().Next();
	}
	
	public void Tick(HashSet<long> _activeChunks, EntityPlayer _thePlayer)
	{
		if (!GameManager.IsGameStarted)
		{
			return;
		}
		if (!world.IsRemote())
		{
			ProcessScheduledTicks(false);
		}
		if (!world.IsRemote())
		{
			tickBlocks(_activeChunks, tickEvenChunks);
			tickEvenChunks = !tickEvenChunks;
		}
		if (_thePlayer != null)
		{
			Vector3i vector3i = World.WorldToBlockPos(_thePlayer.position);
			RandomTickAround(vector3i.x, vector3i.y, vector3i.z);
		}
	}
	
	public void AddScheduledBlockUpdate(Vector3i _pos, int _blockId, int _ticks) { ScheduleBlockTick(_pos, _blockId, _ticks); }

	public void ScheduleBlockTick(Vector3i _pos, int _blockId, int _ticks)
	{
		byte b = 8;
		// A tick is dropped unless every chunk within 8 blocks of the position on each axis is
		// loaded.
		if (!world.IsChunkAreaLoaded(_pos.x - b, _pos.y - b, _pos.z - b, _pos.x + b, _pos.y + b, _pos.z + b))
		{
			return;
		}
		// With InstantUpdates the queue is bypassed, and the block reacts at once if it still has
		// the given id.
		if (InstantUpdates)
		{
			BlockValue block = world.GetBlock(_pos);
			if (block.type == _blockId && block.type > 0)
			{
				Block.Blocks[block.type].OnBlockAdded(world, _pos, block);
			}
		}
		else
		{
			ScheduledBlockTick item = new ScheduledBlockTick(_pos, _blockId);
			if (_blockId > 0)
			{
				item.SetScheduledTime((ulong)((long)_ticks + (long)((ulong)world.worldTime)));
			}
			// An item the set already holds is skipped, which keeps both collections the same
			// size.
			if (!scheduledTicksSet.Contains(item))
			{
				scheduledTicksSet.Add(item);
				scheduledTicksSorted.Add(item, null);
			}
		}
	}
	
	private bool ProcessScheduledTicks(bool _bForce)
	{
		int num = scheduledTicksSorted.Count;
		if (num != scheduledTicksSet.Count)
		{
			// Thrown when the set and the sorted list disagree in size.
			throw new Exception("Err");
		}
		// At most 1000 ticks are handled per call; the rest wait for later calls.
		if (num > 1000)
		{
			num = 1000;
		}
		for (int i = 0; i < num; i++)
		{
			ScheduledBlockTick tick = (ScheduledBlockTick)scheduledTicksSorted.GetKey(0);
			// Unless forced, stops at the first entry that is not yet due, so it and every entry
			// behind it stay queued.
			if (!_bForce && (ulong)tick.scheduledTime > (ulong)((long)((ulong)world.worldTime)))
			{
				break;
			}
			scheduledTicksSorted.Remove(tick);
			scheduledTicksSet.Remove(tick);
			byte b = 8;
			if (world.IsChunkAreaLoaded(tick.position.x - b, tick.position.y - b, tick.position.z - b, tick.position.x + b, tick.position.y + b, tick.position.z + b))
			{
				BlockValue block = world.GetBlock(tick.position);
				if (block.type == tick.blockId && block.type > 0)
				{
					Block.Blocks[block.type].OnBlockAdded(world, tick.position, block);
				}
			}
		}
		return scheduledTicksSorted.Count != 0;
	}
	
	private void RandomTickAround(int _x, int _y, int _z)
	{
		int num = GameConstants.TargetFrameRate;
		// Takes 1000 samples per call. Each offset is the difference of two draws in [0,
		// TargetFrameRate), so it lies between -(n-1) and n-1 and clusters near the player.
		// Positions with y at or below 0, or at or beyond the chunk height, are skipped.
		for (int i = 0; i < 1000; i++)
		{
			int num2 = _x + world.GetRand().Next(num) - world.GetRand().Next(num);
			int num3 = _y + world.GetRand().Next(num) - world.GetRand().Next(num);
			int num4 = _z + world.GetRand().Next(num) - world.GetRand().Next(num);
			if (num3 > 0 && num3 < WorldAccess.ChunkBlockYDim)
			{
				BlockValue block = world.GetBlock(num2, num3, num4);
				if (block.type > 0)
				{
					Block.Blocks[block.type].UpdateTickRandom(world, num2, num3, num4, block);
				}
			}
		}
	}

	private void tickBlocks(HashSet<long> _activeChunkSet, bool _bTickEvenChunks)
	{
		int num = 0;
		int num2 = 0;
		foreach (long num3 in _activeChunkSet)
		{
			// Each active chunk is visited with a 25% chance per call; locked chunks are skipped.
			if (UnityEngine.Random.value < 0.25f)
			{
				Chunk chunkSync = world.ChunkCache.GetChunkSync(num3);
				if (chunkSync != null)
				{
					if (!chunkSync.IsLocked)
					{
						Vector3i worldPos = chunkSync.GetWorldPos();
						for (int i = 0; i < WorldAccess.ChunkBlockYDim; i++)
						{
							ChunkBlockStore layer = chunkSync.GetBlockLayer(i);
							if (layer != null)
							{
								if (layer.GetFullBlockCount() != 0)
								{
									for (int j = 0; j < 3; j++)
									{
										// A linear step that wraps on int overflow. From seed 0 it
										// gives 1013904223; shifted right by 2 that is 253476055,
										// whose low 4 bits give x 7 and whose bits 8 to 11 give z
										// 12, both within 0..15.
										this.randomSeed = this.randomSeed * 3 + 1013904223;
										int num4 = this.randomSeed >> 2;
										int num5 = num4 & 15;
										int num6 = num4 >> 8 & 15;
										BlockValue block = layer.GetBlock(num5, num6);
										num2++;
										Block block2 = Block.Blocks[block.type];
										// Of the three picks per non-empty layer, only rotated
										// blocks get OnBlockAdded.
										if (block2 != null && block2.IsRotated())
										{
											num++;
											block2.OnBlockAdded(world, new Vector3i(num5 + worldPos.x, i, num6 + worldPos.z), block);
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
