/*
 * Keeps the chunks around observed entities loaded, lit, meshed and shown as pooled game objects,
 * and on a server it also streams them to remote clients. UpdateObservedChunks turns entity
 * positions into key lists ordered ring by ring outward. A lighting thread lights chunks whose
 * neighbours are decorated, a regenerating thread rebuilds their meshes and sets NeedsCopying, and
 * CopyChunkStep, called repeatedly on the main thread, copies the result into a ChunkGameObject.
 * The stages share Chunk status flags and key lists, changed under the ChunkCache sync root, and
 * CS...Status flags mark a chunk and its neighbours busy so other stages skip them. Initialize
 * must run before StartThreads, since both threads read worldData as they start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;

public class ChunkManager
{
	/// <summary>
	/// Holds the loaded chunks by key; its sync root is the lock that guards the chunk status flags
	/// and the key lists shared with the worker threads.
	/// </summary>
	public WorldChunkCache ChunkCache;

	/// <summary>
	/// Only when this is true does UpdateObservedChunks unload cached chunks that no observer
	/// needs.
	/// </summary>
	public bool InfiniteWorld
	{
		get
		{
			return this.bInfinite;
		}
		set
		{
			this.bInfinite = value;
		}
	}

	public ChunkManager(IChunkGameObjectCreator _chunkGameObjectCreator)
	{
		this.chunkGameObjectCreator = _chunkGameObjectCreator;
		this.ChunkCache = new WorldChunkCache();
		// Ring i holds the offsets on the border of the (2i+1)-wide square around the centre: ring
		// 0 is just (0,0), ring 1 is the 8 cells around it, ring 2 is 25 minus 9, or 16 cells, so
		// ring i has 8i cells for i above 0.
		this.consecutiveChunkRings = new List<Vector2i>[17];
		for (int i = 0; i < 17; i++)
		{
			this.consecutiveChunkRings[i] = new List<Vector2i>();
			for (int j = -i; j <= i; j++)
			{
				for (int k = -i; k <= i; k++)
				{
					// flag is true for interior cells, so only cells with j or k equal to -i or i
					// are kept.
					bool flag = j != -i && j != i && k != -i && k != i;
					if (!flag)
					{
						this.consecutiveChunkRings[i].Add(new Vector2i(j, k));
					}
				}
			}
		}
	}

	public void Shutdown()
	{
		// Stops the worker loops and waits briefly for them before clearing the cache under its
		// lock, then destroys both the pooled and the displayed chunk game objects.
		this.StopThreads();
		Thread.Sleep(100);
		object syncRoot = this.ChunkCache.GetSyncRoot();
		lock (syncRoot)
		{
			this.ChunkCache.Clear();
		}
		foreach (ChunkGameObject chunkGameObject in this.chunkGameObject_reuseQueue)
		{
			chunkGameObject.Cleanup();
			UnityEngine.Object.Destroy(chunkGameObject.gameObject);
		}
		foreach (ChunkGameObject chunkGameObject2 in this.chunkGameObjectByKey.Values)
		{
			chunkGameObject2.Cleanup();
			UnityEngine.Object.Destroy(chunkGameObject2.gameObject);
		}
	}

	public void Initialize(World _WorldData, IChunkProvider _cp, bool _bInfiniteWorld)
	{
		this.worldData = _WorldData;
		this.chunkProvider = _cp;
		this.InfiniteWorld = _bInfiniteWorld;
	}

	public bool IsDisplayed(Chunk _chunk)
	{
		// A chunk counts as displayed only once CopyChunkStep has finished its copy and registered
		// the game object, so a chunk that is still mid-copy is not displayed.
		return this.chunkGameObjectByKey.ContainsKey(WorldChunkCache.makeKey(_chunk.X, _chunk.Z));
	}

	public bool IsDisplayed(int _chunkX, int _chunkZ)
	{
		return this.chunkGameObjectByKey.ContainsKey(WorldChunkCache.makeKey(_chunkX, _chunkZ));
	}

	public void AddObservedEntity(Entity _entity, bool _bLocalPlayer, int _viewDim)
	{
		// Only queues the entity under the queue's own lock; it joins observedEntities, and forces
		// a full recompute, on the next UpdateObservedChunks.
		Debug.Log(string.Format("Adding observed entity: {0}, {1}, {2}", _entity.entityId, _entity.GetPosition(), _viewDim));
		List<ObservedEntity> list = this.observedEntities_AddQueue;
		lock (list)
		{
			this.observedEntities_AddQueue.Add(new ObservedEntity(_entity, _bLocalPlayer, _viewDim));
		}
	}

	public void RemoveObservedEntity(int _playerId)
	{
		// Queued the same way: UpdateObservedChunks removes the first observed entity with this
		// id, and an unknown id still forces a recompute.
		Debug.Log("Removing observed entity: " + _playerId);
		List<int> list = this.observedEntities_RemoveQueue;
		lock (list)
		{
			this.observedEntities_RemoveQueue.Add(_playerId);
		}
	}

	public void SendChunksToClients(bool _bCalculated, NetServer _netServer)
	{
		this.chunkKeyRemoveList.Clear();
		foreach (ObservedEntity observedEntity in this.observedEntities)
		{
			bool bLocalPlayer = observedEntity.bLocalPlayer;
			if (!bLocalPlayer)
			{
				// With _bCalculated, chunks in chunksLoaded that are no longer in chunksAround are
				// sent as ChunkRemovePackets and dropped from chunksLoaded; the keys are collected
				// first so that chunksLoaded is not changed while it is enumerated.
				if (_bCalculated)
				{
					this.chunkRequestQueue.Clear();
					this.chunkKeyRemoveList.Clear();
					foreach (long item in observedEntity.chunksLoaded)
					{
						bool flag = !observedEntity.chunksAround.hashSet.Contains(item);
						if (flag)
						{
							this.chunkRequestQueue.Add(new ChunkRemovePacket(item));
							this.chunkKeyRemoveList.Add(item);
						}
					}
					bool flag2 = this.chunkRequestQueue.Count > 0;
					if (flag2)
					{
						ConnectionManager.Instance.SendToConnectedClients(observedEntity.entityId, NetPackageDestination.ChunkObserver, this.chunkRequestQueue);
					}
					for (int i = 0; i < this.chunkKeyRemoveList.Count; i++)
					{
						observedEntity.chunksLoaded.Remove(this.chunkKeyRemoveList[i]);
					}
				}
				// At most one new chunk is sent per entity per call: the scan follows
				// chunksAround.list, which is built ring by ring from the centre, so the nearest
				// unsent chunk goes first, and the scan stops as soon as one packet is queued.
				this.chunkRequestQueue.Clear();
				for (int j = 0; j < observedEntity.chunksAround.list.Count; j++)
				{
					long num = observedEntity.chunksAround.list[j];
					bool flag3 = !observedEntity.chunksLoaded.Contains(num);
					if (flag3)
					{
						Chunk chunk = this.ChunkCache.GetChunkSync(num);
						// Chunks that are not cached yet, or are still flagged NeedsDecoration,
						// which the lighting thread clears, stay out of chunksLoaded, so a later
						// call retries them.
						bool flag4 = chunk != null && !chunk.NeedsDecoration;
						if (flag4)
						{
							this.chunkRequestQueue.Add(new ChunkPacket(chunk));
							observedEntity.chunksLoaded.Add(num);
						}
					}
					bool flag5 = this.chunkRequestQueue.Count >= 1;
					if (flag5)
					{
						break;
					}
				}
				bool flag6 = this.chunkRequestQueue.Count > 0;
				if (flag6)
				{
					ConnectionManager.Instance.SendToConnectedClients(observedEntity.entityId, NetPackageDestination.ChunkObserver, this.chunkRequestQueue);
				}
			}
		}
	}

	public void StartThreads()
	{
		// bStarted is set before the threads start, because both loops exit as soon as they read
		// it as false.
		this.bStarted = true;
		Thread thread = ThreadMaster.Create("thread_Regenerating", new ThreadStart(this.thread_Regenerating));
		thread.Priority = System.Threading.ThreadPriority.Lowest;
		thread.Start();
		Thread thread2 = ThreadMaster.Create("thread_Lighting", new ThreadStart(this.thread_Lighting));
		thread2.Priority = System.Threading.ThreadPriority.Lowest;
		thread2.Start();
	}

	public void StopThreads()
	{
		this.bStarted = false;
		// Clearing bStarted ends the lighting loop within about one 10 ms sleep; the Set wakes the
		// regenerating thread from WaitOne, and it exits after its inner loops drain whatever work
		// they still find.
		this.chunks_hasChanged.Set();
		Thread.Sleep(20);
	}

	public void CopyChunkStep()
	{
		// Each call advances the copy of one chunk into a ChunkGameObject, which uses Unity
		// objects and so belongs on the main thread; lightingChunk carries that chunk between
		// calls and is null when no copy is in progress.
		bool flag = this.lightingChunk == null;
		if (flag)
		{
			object syncRoot = this.ChunkCache.GetSyncRoot();
			lock (syncRoot)
			{
				// Keys are scanned in ring order around the local player, so the nearest eligible
				// chunk is copied first; setting CSCopyingStatus under the same lock keeps both
				// worker threads off it.
				for (int i = 0; i < this.orderedChunkKeysToCopy.list.Count; i++)
				{
					this.lightingChunk = this.setChunkStatusInCS(this.orderedChunkKeysToCopy.list[i]);
					bool flag2 = this.lightingChunk != null;
					if (flag2)
					{
						this.lightingChunk.CSCopyingStatus = true;
						break;
					}
				}
			}
			bool flag3 = this.lightingChunk == null;
			if (flag3)
			{
				return;
			}
			// A chunk without a game object gets a pooled one and is built piece by piece over
			// several calls; a chunk that is already displayed reuses its object and is rebuilt in
			// a single CreateFromChunkAll call.
			bool flag4 = !this.chunkGameObjectByKey.ContainsKey(WorldChunkCache.makeKey(this.lightingChunk.X, this.lightingChunk.Z));
			if (flag4)
			{
				this.chunkGameObjectCopyingChunk = this.createChunkGameObject();
				this.chunkGameObjectCopyingChunk.SetChunk(this.lightingChunk);
				this.chunkGameObjectCopyingChunk.gameObject.SetActive(true);
				this.repeatDisplayUpdate = false;
			}
			else
			{
				this.chunkGameObjectCopyingChunk = this.chunkGameObjectByKey[WorldChunkCache.makeKey(this.lightingChunk.X, this.lightingChunk.Z)];
				this.repeatDisplayUpdate = true;
			}
			this.chunkGameObjectCopyingChunk.CreateFromChunkStart();
			this.logger.log("COPYING: " + this.lightingChunk, true);
		}
		int num = 0;
		// num, num2 and num3 only feed the log line; num2 starts one below
		// AtlasRegistry.SpareIndex and keeps that value on the CreateFromChunkAll path.
		int num2 = AtlasRegistry.SpareIndex - 1;
		int num3 = 0;
		bool flag5 = false;
		if (this.repeatDisplayUpdate)
		{
			num3 = this.chunkGameObjectCopyingChunk.CreateFromChunkAll();
		}
		else
		{
			// CreateFromChunkNext returns true while parts remain, so the chunk stays in
			// lightingChunk and the next call continues it; on the repeat path flag5 stays false
			// and the copy completes in this call.
			flag5 = this.chunkGameObjectCopyingChunk.CreateFromChunkNext(out num, out num2, out num3);
		}
		bool flag6 = !flag5;
		if (flag6)
		{
			long key = WorldChunkCache.makeKey(this.lightingChunk.X, this.lightingChunk.Z);
			bool flag7 = !this.chunkGameObjectByKey.ContainsKey(key);
			if (flag7)
			{
				// A new chunk is registered only now, at the end of its copy, so IsDisplayed stays
				// false for it until then.
				this.chunkGameObjectByKey[key] = this.chunkGameObjectCopyingChunk;
			}
			object syncRoot = this.ChunkCache.GetSyncRoot();
			lock (syncRoot)
			{
				// Clearing NeedsCopying and CSCopyingStatus under the cache lock lets the worker
				// threads pick the chunk again, and nulling lightingChunk lets the next call start
				// another chunk.
				this.lightingChunk.NeedsCopying = false;
				this.lightingChunk.CSCopyingStatus = false;
				this.lightingChunk.ClearMeshes();
				this.logger.log("COPYING: " + this.lightingChunk, string.Concat(new object[]
				{
					"idx=",
					num,
					"-",
					num2,
					" tris=",
					num3
				}), false);
				this.lightingChunk = null;
			}
		}
	}

	private void thread_Lighting()
	{
		// GetNeighborChunks fills this buffer for the picked chunk; it still holds that chunk's
		// neighbours when their flags are cleared after lighting, because only this thread writes
		// to it.
		Chunk[] neighborChunks = new Chunk[8];
		LightProcessor lightProcessor = new LightProcessor(this.worldData);
		LightRegenerator lightRegenerator = new LightRegenerator(this.worldData);
		try
		{
			while (this.bStarted)
			{
				Thread.Sleep(10);
				Chunk chunk = null;
				object syncRoot = this.ChunkCache.GetSyncRoot();
				lock (syncRoot)
				{
					// Polls allChunksToStayAlive, the keys around every observed entity, for a
					// chunk that still needs decoration, is neither being copied nor distorted,
					// and has all its neighbours decorated.
					for (int i = 0; i < this.allChunksToStayAlive.list.Count; i++)
					{
						Chunk chunk2 = this.ChunkCache.GetChunk(this.allChunksToStayAlive.list[i]);
						bool flag2 = chunk2 != null && chunk2.NeedsDecoration && !chunk2.CSCopyingStatus && !chunk2.CSDistortionStatus;
						if (flag2)
						{
							this.worldData.GetNeighborChunks(chunk2, neighborChunks);
							bool flag3 = Chunk.NeighbourChunksDecorated(neighborChunks);
							if (flag3)
							{
								chunk = chunk2;
								break;
							}
						}
					}
					bool flag4 = chunk != null;
					if (flag4)
					{
						// Flagging the chunk and its neighbours CSLightingStatus keeps
						// UpdateObservedChunks from unloading them while lighting runs outside the
						// lock.
						chunk.CSLightingStatus = true;
						foreach (Chunk chunk3 in neighborChunks)
						{
							chunk3.CSLightingStatus = true;
						}
					}
				}
				bool flag5 = chunk == null;
				if (flag5)
				{
					continue;
				}
				this.logger.log("LIGHT " + chunk, true);
				lightProcessor.LightChunk(chunk);
				this.logger.log("LIGHT " + chunk, false);
				Thread.Sleep(10);
				this.logger.log("STAB " + chunk, true);
				lightRegenerator.Stabilize(chunk);
				this.logger.log("STAB " + chunk, false);
				object syncRoot2 = this.ChunkCache.GetSyncRoot();
				lock (syncRoot2)
				{
					// NeedsRegeneration hands the lit chunk to the regenerating thread, but that
					// thread only runs after chunks_hasChanged is set, so the hand-off waits for
					// the next SignalRegeneration or StopThreads.
					chunk.CSLightingStatus = false;
					chunk.NeedsDecoration = false;
					chunk.NeedsRegeneration = true;
					foreach (Chunk chunk4 in neighborChunks)
					{
						bool flag6 = chunk4 != null;
						if (flag6)
						{
							chunk4.CSLightingStatus = false;
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			// Any exception ends this thread's loop for good; the thread logs it and removes
			// itself from ThreadMaster.
			this.logger.logError("ERROR: " + ex);
			Debug.LogError(ex);
		}
		this.logger.log("Exited thread_Lighting");
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	public void SignalRegeneration()
	{
		// The event is auto-reset, so several signals sent before the thread wakes collapse into
		// one pass; each pass drains all the work it can find.
		this.chunks_hasChanged.Set();
	}

	private void thread_Regenerating()
	{
		Chunk[] neighborChunks = new Chunk[8];
		ChunkMeshBuilder chunkMeshBuilder = new ChunkMeshBuilder(this.worldData);
		try
		{
			while (this.bStarted)
			{
				// After each wake-up two draining loops run: the first remeshes chunks around
				// local players, the second distorts remote ones, and each handles one chunk per
				// iteration until no chunk qualifies.
				this.chunks_hasChanged.WaitOne();
				for (;;)
				{
					Chunk chunk = null;
					object syncRoot = this.ChunkCache.GetSyncRoot();
					lock (syncRoot)
					{
						// Removals that UnloadChunk deferred, because the chunk was flagged
						// CSLightRegenerationStatus, are carried out here under the lock at the
						// start of each iteration.
						for (int i = 0; i < this.chunkKeysToRemove.Count; i++)
						{
							this.ChunkCache.RemoveChunk(this.chunkKeysToRemove[i]);
						}
						this.chunkKeysToRemove.Clear();
						for (int j = 0; j < this.orderedChunkKeysToCopy.list.Count; j++)
						{
							Chunk chunk2 = this.ChunkCache.GetChunk(this.orderedChunkKeysToCopy.list[j]);
							// Only decorated chunks near the local player qualify, and only once
							// NeighbourChunksLit accepts all of their neighbours.
							bool flag2 = chunk2 != null && chunk2.NeedsRegeneration && !chunk2.CSCopyingStatus && !chunk2.NeedsDecoration && !chunk2.CSDistortionStatus;
							if (flag2)
							{
								this.worldData.GetNeighborChunks(chunk2, neighborChunks);
								bool flag3 = Chunk.NeighbourChunksLit(neighborChunks);
								if (flag3)
								{
									chunk = chunk2;
									break;
								}
							}
						}
						bool flag4 = chunk != null;
						if (flag4)
						{
							// NeedsRegeneration is cleared before the rebuild, so a chunk flagged
							// again in the meantime is picked up on a later iteration.
							// CSLightRegenerationStatus on the chunk and its neighbours blocks
							// unloading and copying while the rebuild runs.
							chunk.NeedsRegeneration = false;
							chunk.CSLightRegenerationStatus = true;
							foreach (Chunk chunk3 in neighborChunks)
							{
								chunk3.CSLightRegenerationStatus = true;
							}
						}
					}
					bool flag5 = chunk != null;
					if (!flag5)
					{
						break;
					}
					this.logger.log("REGENERATING: " + chunk, true);
					chunkMeshBuilder.RebuildChunkMeshes(chunk, chunk.GetMeshes());
					object syncRoot2 = this.ChunkCache.GetSyncRoot();
					lock (syncRoot2)
					{
						chunk.CSLightRegenerationStatus = false;
						// NeedsCopying hands the new meshes on to CopyChunkStep.
						chunk.NeedsCopying = true;
						foreach (Chunk chunk4 in neighborChunks)
						{
							bool flag6 = chunk4 != null;
							if (flag6)
							{
								chunk4.CSLightRegenerationStatus = false;
							}
						}
						this.logger.log("REGENERATING: " + chunk, "tris=" + chunk.GetTris(), false);
					}
					Thread.Sleep(10);
				}
				// The second loop serves remoteChunkKeys, which lie outside
				// orderedChunkKeysToCopy: a chunk flagged NeedsDistortion gets its meshes
				// generated once all its neighbours are loaded, and no NeedsCopying is set.
				for (;;)
				{
					Chunk chunk = null;
					object syncRoot = this.ChunkCache.GetSyncRoot();
					lock (syncRoot)
					{
						for (int k = 0; k < this.remoteChunkKeys.list.Count; k++)
						{
							Chunk chunk5 = this.ChunkCache.GetChunk(this.remoteChunkKeys.list[k]);
							bool flag8 = chunk5 != null && chunk5.NeedsDistortion && !chunk5.CSCopyingStatus;
							if (flag8)
							{
								this.worldData.GetNeighborChunks(chunk5, neighborChunks);
								bool flag9 = Chunk.NeighbourChunksLoaded(neighborChunks);
								if (flag9)
								{
									chunk = chunk5;
									break;
								}
							}
						}
						bool flag10 = chunk != null;
						if (flag10)
						{
							chunk.CSLightRegenerationStatus = true;
							foreach (Chunk chunk6 in neighborChunks)
							{
								chunk6.CSLightRegenerationStatus = true;
							}
						}
					}
					bool flag11 = chunk != null;
					if (!flag11)
					{
						break;
					}
					this.logger.log("DISTORTION: " + chunk, true);
					chunk.NeedsDistortion = false;
					chunkMeshBuilder.GenerateChunkMeshes(chunk, chunk.GetMeshes());
					object syncRoot3 = this.ChunkCache.GetSyncRoot();
					lock (syncRoot3)
					{
						chunk.CSLightRegenerationStatus = false;
						foreach (Chunk chunk7 in neighborChunks)
						{
							bool flag12 = chunk7 != null;
							if (flag12)
							{
								chunk7.CSLightRegenerationStatus = false;
							}
						}
						this.logger.log("DISTORTION: " + chunk, "tris=" + chunk.GetTris(), false);
					}
					Thread.Sleep(20);
				}
			}
		}
		catch (Exception ex)
		{
			this.logger.logError("ERROR: " + ex);
			Debug.LogError(ex);
		}
		this.logger.log("Exited thread_Regenerating");
		ThreadMaster.Remove(Thread.CurrentThread.Name);
	}

	public void ReloadAllChunks()
	{
		object syncRoot = this.ChunkCache.GetSyncRoot();
		lock (syncRoot)
		{
			this.orderedChunkKeysToCopy.Clear();
			this.allChunksToStayAlive.Clear();
			this.remoteChunkKeys.Clear();
			// Because orderedChunkKeysToCopy was emptied just before, this call returns every
			// displayed game object to the pool.
			this.removeChunkGameObjectsNotNeeded();
			this.ChunkCache.Clear();
			foreach (ObservedEntity observedEntity in this.observedEntities)
			{
				// A y of -1 never equals a position computed in UpdateObservedChunks, where y is
				// always 0, so the next update treats every entity as moved and rebuilds all the
				// key lists.
				observedEntity.curChunkPos = new Vector3i(0, -1, 0);
			}
			this.chunkProvider.ReloadAllChunks();
		}
	}

	public HashSet<long> GetChunksAroundPlayers()
	{
		// This is the server-side union of all observed entities' chunksAround, rebuilt in
		// UpdateObservedChunks; the live set is returned, not a copy.
		return this.chunksAroundPlayers;
	}

	public bool UpdateObservedChunks(bool bForceUpdate)
	{
		// The queue's Count is read without the lock as a cheap check, and the list is then
		// drained under its lock.
		bool flag = this.observedEntities_AddQueue.Count > 0;
		if (flag)
		{
			List<ObservedEntity> list = this.observedEntities_AddQueue;
			lock (list)
			{
				foreach (ObservedEntity item in this.observedEntities_AddQueue)
				{
					this.observedEntities.Add(item);
					bForceUpdate = true;
				}
				this.observedEntities_AddQueue.Clear();
			}
		}
		bool flag3 = this.observedEntities_RemoveQueue.Count > 0;
		if (flag3)
		{
			List<int> list = this.observedEntities_RemoveQueue;
			lock (list)
			{
				foreach (int num in this.observedEntities_RemoveQueue)
				{
					for (int i = 0; i < this.observedEntities.Count; i++)
					{
						bool flag2 = this.observedEntities[i].entityId == num;
						if (flag2)
						{
							this.observedEntities.RemoveAt(i);
							break;
						}
					}
					bForceUpdate = true;
				}
				this.observedEntities_RemoveQueue.Clear();
			}
		}
		// Without a forced update, the method returns false and leaves the key lists untouched
		// unless some entity has moved into another chunk column; otherwise it rebuilds them and
		// returns true.
		bool flag4 = !bForceUpdate;
		if (flag4)
		{
			bool flag5 = false;
			for (int j = 0; j < this.observedEntities.Count; j++)
			{
				Vector3 position = this.observedEntities[j].entity.GetPosition();
				// The chunk column comes from the floored position passed through World.toChunkXZ,
				// with y fixed at 0.
				Vector3i b = new Vector3i(World.toChunkXZ(GameUtils.Fastfloor(position.x)), 0, World.toChunkXZ(GameUtils.Fastfloor(position.z)));
				bool flag6 = !b.Equals(this.observedEntities[j].curChunkPos);
				if (flag6)
				{
					flag5 = true;
				}
				// curChunkPos is updated for every entity, even after a change has already been
				// found, so all positions are current for the rebuild.
				this.observedEntities[j].curChunkPos = b;
			}
			bool flag7 = !flag5;
			if (flag7)
			{
				return false;
			}
		}
		int num2 = this.ChunkCache.Count() + this.chunkKeysToLoad.Count;
		this.logger.log("DETERMINE", string.Concat(new object[]
		{
			" observed=",
			this.observedEntities.Count,
			" cache=",
			this.ChunkCache.Count(),
			" toload=",
			this.chunkKeysToLoad.Count,
			" displayed=",
			this.chunkGameObjectByKey.Count,
			" sum=",
			num2
		}), true);
		object syncRoot = this.ChunkCache.GetSyncRoot();
		lock (syncRoot)
		{
			this.orderedChunkKeysToCopy.Clear();
			this.allChunksToStayAlive.Clear();
			this.pendingChunks.Clear();
			this.newChunkKeys.Clear();
			for (int k = 0; k < this.observedEntities.Count; k++)
			{
				this.observedEntities[k].chunksAround.Clear();
			}
			// Only entities with viewDim+1 >= l take part in ring l, so each entity covers rings
			// 0..viewDim+1.
			for (int l = 0; l < this.consecutiveChunkRings.Length; l++)
			{
				// Looping rings outside entities gives every list ring-major order, all entities'
				// ring 0 before any ring 1, so nearer chunks come first. Example: viewDim 3 covers
				// rings 0 to 4, a 9 by 9 square of 81 keys; any viewDim of 15 or more stops at
				// ring 16.
				for (int m = 0; m < this.observedEntities.Count; m++)
				{
					ObservedEntity observedEntity = this.observedEntities[m];
					bool flag8 = l > observedEntity.viewDim + 1;
					if (!flag8)
					{
						for (int n = 0; n < this.consecutiveChunkRings[l].Count; n++)
						{
							int x = observedEntity.curChunkPos.x + this.consecutiveChunkRings[l][n].x;
							int z = observedEntity.curChunkPos.z + this.consecutiveChunkRings[l][n].y;
							long num3 = WorldChunkCache.makeKey(x, z);
							bool isServer = Network.isServer;
							// Only a server requests missing chunks: keys absent from the cache go
							// to newChunkKeys once each, with pendingChunks filtering the
							// duplicates from overlapping entities.
							if (isServer)
							{
								bool flag9 = this.ChunkCache.ContainsChunk(num3);
								bool flag10 = !flag9 && !this.pendingChunks.Contains(num3);
								if (flag10)
								{
									this.newChunkKeys.Add(num3);
									this.pendingChunks.Add(num3);
								}
							}
							// Only keys around local players enter orderedChunkKeysToCopy, the
							// list that decides which chunks are remeshed, copied and kept
							// displayed.
							bool flag11 = this.observedEntities[m].bLocalPlayer && !this.orderedChunkKeysToCopy.hashSet.Contains(num3);
							if (flag11)
							{
								this.orderedChunkKeysToCopy.Add(num3);
							}
							bool flag12 = !observedEntity.chunksAround.hashSet.Contains(num3);
							if (flag12)
							{
								observedEntity.chunksAround.Add(num3);
							}
							bool flag13 = !this.allChunksToStayAlive.hashSet.Contains(num3);
							if (flag13)
							{
								this.allChunksToStayAlive.Add(num3);
							}
						}
					}
				}
			}
			// Game objects whose chunk has left orderedChunkKeysToCopy go back to the pool.
			this.removeChunkGameObjectsNotNeeded();
			bool isServer2 = Network.isServer;
			if (isServer2)
			{
				this.chunksAroundPlayers.Clear();
				for (int num4 = 0; num4 < this.observedEntities.Count; num4++)
				{
					this.chunksAroundPlayers.UnionWith(this.observedEntities[num4].chunksAround.hashSet);
				}
				// remoteChunkKeys keeps the keys some observed entity needs that are not around a
				// local player; the distortion loop of the regenerating thread scans them.
				this.remoteChunkKeys.Clear();
				foreach (long item2 in this.chunksAroundPlayers)
				{
					bool flag14 = !this.orderedChunkKeysToCopy.hashSet.Contains(item2);
					if (flag14)
					{
						this.remoteChunkKeys.Add(item2);
					}
				}
				Queue<long> obj = this.chunkKeysToLoad;
				lock (obj)
				{
					// The load queue is replaced, not appended to, so keys queued earlier but no
					// longer needed are dropped; DequeueChunkToLoad takes keys under the same
					// lock.
					this.chunkKeysToLoad.Clear();
					foreach (long item3 in this.newChunkKeys)
					{
						this.chunkKeysToLoad.Enqueue(item3);
					}
				}
				bool infiniteWorld = this.InfiniteWorld;
				if (infiniteWorld)
				{
					this.chunkKeysToUnload.Clear();
					foreach (Chunk chunk in this.ChunkCache.GetChunkArray())
					{
						// A cached chunk is unloaded only when no stage has it flagged busy, it is
						// not around a local player, and no observed entity has it in chunksAround
						// or in chunksLoaded, the set that tracks chunks already sent to a client.
						bool flag15 = chunk.InMeshRecreation || chunk.CSLightingStatus || chunk.CSLightRegenerationStatus || chunk.CSCopyingStatus;
						if (!flag15)
						{
							long num5 = WorldChunkCache.makeKey(chunk.X, chunk.Z);
							bool flag16 = this.pendingChunks.Contains(num5);
							if (!flag16)
							{
								bool flag17 = this.orderedChunkKeysToCopy.hashSet.Contains(num5);
								if (!flag17)
								{
									bool flag18 = true;
									int num6 = 0;
									while (flag18 && num6 < this.observedEntities.Count)
									{
										bool flag19 = this.observedEntities[num6].chunksAround.hashSet.Contains(num5) || this.observedEntities[num6].chunksLoaded.Contains(num5);
										if (flag19)
										{
											flag18 = false;
											break;
										}
										num6++;
									}
									bool flag20 = flag18;
									if (flag20)
									{
										this.chunkKeysToUnload.Add(num5);
									}
								}
							}
						}
					}
					// In a second pass each chosen chunk gets OnUnload and the provider's
					// OnUnloadChunk before it leaves the cache.
					foreach (long key in this.chunkKeysToUnload)
					{
						Chunk chunk2 = this.ChunkCache.GetChunk(key);
						chunk2.OnUnload(this.worldData);
						this.chunkProvider.OnUnloadChunk(chunk2);
						this.ChunkCache.RemoveChunk(key);
					}
				}
			}
		}
		num2 = this.ChunkCache.Count() + this.chunkKeysToLoad.Count;
		this.logger.log("DETERMINE", string.Concat(new object[]
		{
			"cache=",
			this.ChunkCache.Count(),
			" toload=",
			this.chunkKeysToLoad.Count,
			" displayed=",
			this.chunkGameObjectByKey.Count,
			" sum=",
			num2
		}), false);
		return true;
	}

	public long DequeueChunkToLoad()
	{
		Queue<long> obj = this.chunkKeysToLoad;
		lock (obj)
		{
			bool flag = this.chunkKeysToLoad.Count > 0;
			if (flag)
			{
				long result = this.chunkKeysToLoad.Dequeue();
				return result;
			}
		}
		// long.MaxValue is returned when the queue is empty, marking that no key is waiting.
		return 9223372036854775807L;
	}

	private bool isOutsideWorldBounds(int _x, int _z)
	{
		// When both bounds are zero the world has no limits and nothing lies outside; otherwise
		// the range is inclusive, with Vector2i.y holding z. Example: for min (-2,-2) and max
		// (2,2), x 2 is inside and x 3 is outside.
		return (!(this.worldData.ChunkMinPos == Vector2i.zero) || !(this.worldData.ChunkMaxPos == Vector2i.zero)) && (_x > this.worldData.ChunkMaxPos.x || _x < this.worldData.ChunkMinPos.x || _z > this.worldData.ChunkMaxPos.y || _z < this.worldData.ChunkMinPos.y);
	}

	public bool IsReady()
	{
		return true;
	}

	private Chunk setChunkStatusInCS(long _chunkKey)
	{
		// Called from CopyChunkStep under the cache lock. A chunk without a game object must be
		// fully idle, meaning decorated, regenerated and not distorting, regenerating or copying;
		// a displayed chunk needs only NeedsCopying and no regeneration in progress. It returns
		// null otherwise.
		Chunk chunk = this.ChunkCache.GetChunk(_chunkKey);
		bool flag = chunk == null;
		Chunk result;
		if (flag)
		{
			result = null;
		}
		else
		{
			bool flag2 = this.chunkGameObjectByKey.ContainsKey(_chunkKey);
			bool flag3 = !chunk.CSDistortionStatus && !chunk.NeedsDecoration && !chunk.NeedsRegeneration && !chunk.CSLightRegenerationStatus && !chunk.CSCopyingStatus;
			bool flag4 = chunk.NeedsCopying;
			if ((!flag2 && flag3) || (flag2 && flag4 && !chunk.CSLightRegenerationStatus))
			{
				// An eligible chunk that is not IsAvailable is flagged NeedsRegeneration and
				// skipped, so the regenerating thread rebuilds it before a later copy.
				bool flag5 = !chunk.IsAvailable;
				if (flag5)
				{
					chunk.NeedsRegeneration = true;
					result = null;
				}
				else
				{
					result = chunk;
				}
			}
			else
			{
				result = null;
			}
		}
		return result;
	}

	private void removeChunkGameObjectsNotNeeded()
	{
		foreach (ChunkGameObject chunkGameObject in this.chunkGameObjectByKey.Values)
		{
			// The key comes from the object's chunk; objects outside orderedChunkKeysToCopy are
			// pooled, and their removal goes through MarkToRemove and RemoveAllMarked rather than
			// happening inside the loop over Values.
			long item = WorldChunkCache.makeKey(chunkGameObject.chunk.X, chunkGameObject.chunk.Z);
			bool flag = !this.orderedChunkKeysToCopy.hashSet.Contains(item);
			if (flag)
			{
				this.chunkGameObject_reuseQueue.Add(chunkGameObject);
				this.chunkGameObjectByKey.MarkToRemove(item);
			}
		}
		this.chunkGameObjectByKey.RemoveAllMarked(delegate(long _key)
		{
			ChunkGameObject chunkGameObject2 = this.chunkGameObjectByKey[_key];
			// Each removed object is detached from its chunk and deactivated before it leaves the
			// map.
			chunkGameObject2.SetChunk(null);
			chunkGameObject2.gameObject.SetActive(false);
			this.chunkGameObjectByKey.Remove(_key);
		});
	}

	private ChunkGameObject createChunkGameObject()
	{
		// Pops the most recently pooled object and asks the creator for a new one only when the
		// pool is empty.
		bool flag = this.chunkGameObject_reuseQueue.Count == 0;
		if (flag)
		{
			this.chunkGameObject_reuseQueue.Add(this.chunkGameObjectCreator.CreateChunkGameObject());
		}
		bool flag2 = this.chunkGameObject_reuseQueue.Count > 0;
		if (flag2)
		{
			int index = this.chunkGameObject_reuseQueue.Count - 1;
			ChunkGameObject result = this.chunkGameObject_reuseQueue[index];
			this.chunkGameObject_reuseQueue.RemoveAt(this.chunkGameObject_reuseQueue.Count - 1);
			return result;
		}
		return null;
	}

	public ICollection GetDisplayedGameObjects()
	{
		// Both getters return the live collections, not snapshots.
		return this.chunkGameObjectByKey.Values;
	}

	public ICollection GetUnusedGameObjects()
	{
		return this.chunkGameObject_reuseQueue;
	}

	public IChunkProvider ChunkProvider
	{
		get
		{
			return this.chunkProvider;
		}
	}

	public ChunkGameObject GetChunkGameObject(Chunk _chunk)
	{
		return this.chunkGameObjectByKey[WorldChunkCache.makeKey(_chunk.X, _chunk.Z)];
	}

	private bool findLocalPlayer(out Vector3i _localPlayerPos)
	{
		// Returns the chunk position of the first local player, or Vector3i.zero with false when
		// there is none.
		foreach (ObservedEntity observedEntity in this.observedEntities)
		{
			bool bLocalPlayer = observedEntity.bLocalPlayer;
			if (bLocalPlayer)
			{
				_localPlayerPos = observedEntity.curChunkPos;
				return true;
			}
		}
		_localPlayerPos = Vector3i.zero;
		return false;
	}

	public void UnloadChunk(long _chunkKey)
	{
		Chunk chunk = null;
		object syncRoot = this.ChunkCache.GetSyncRoot();
		lock (syncRoot)
		{
			// A chunk under regeneration is only queued in chunkKeysToRemove, which the
			// regenerating thread drains at the start of its next iteration; any other chunk
			// leaves the cache at once.
			chunk = this.ChunkCache.GetChunk(_chunkKey);
			bool flag = chunk == null;
			if (flag)
			{
				Debug.LogWarning(string.Concat(new object[]
				{
					"RemoveChunk: chunk not found ",
					WorldChunkCache.extractX(_chunkKey),
					"/",
					WorldChunkCache.extractZ(_chunkKey)
				}));
			}
			else
			{
				bool cslightRegenerationStatus = chunk.CSLightRegenerationStatus;
				if (cslightRegenerationStatus)
				{
					this.chunkKeysToRemove.Add(_chunkKey);
				}
				else
				{
					this.ChunkCache.RemoveChunk(_chunkKey);
				}
			}
		}
		// The game object is pooled in either case, and also when the chunk was missing, which
		// only logs a warning.
		bool flag3 = this.chunkGameObjectByKey.ContainsKey(_chunkKey);
		if (flag3)
		{
			ChunkGameObject chunkGameObject = this.chunkGameObjectByKey[_chunkKey];
			this.chunkGameObjectByKey.Remove(_chunkKey);
			this.chunkGameObject_reuseQueue.Add(chunkGameObject);
			chunkGameObject.SetChunk(null);
			chunkGameObject.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Matches the 17 rings that the constructor builds.
	/// </summary>
	private const int MAX_VIEW_DISTANCE = 17;

	private IChunkGameObjectCreator chunkGameObjectCreator;

	private IChunkProvider chunkProvider;

	private World worldData;

	/// <summary>
	/// Marked volatile because both worker threads read it in their loop conditions while other
	/// code sets it.
	/// </summary>
	private volatile bool bStarted;

	private DebugLog logger = new DebugLog("cm", "Chunk Manager", false);

	private bool bInfinite;

	/// <summary>
	/// Keys around local players in ring order, shared with the worker threads under the cache
	/// lock.
	/// </summary>
	private HashSetList<long> orderedChunkKeysToCopy = new HashSetList<long>();

	/// <summary>
	/// Keys around every observed entity; the lighting thread scans them.
	/// </summary>
	private HashSetList<long> allChunksToStayAlive = new HashSetList<long>();

	private HashSetList<long> remoteChunkKeys = new HashSetList<long>();

	private HashSet<long> chunksAroundPlayers = new HashSet<long>();

	private List<ChunkGameObject> chunkGameObject_reuseQueue = new List<ChunkGameObject>();

	private DictionarySave<long, ChunkGameObject> chunkGameObjectByKey = new DictionarySave<long, ChunkGameObject>();

	private List<ObservedEntity> observedEntities = new List<ObservedEntity>();

	private List<long> chunkKeysToRemove = new List<long>();

	/// <summary>
	/// Guarded by its own lock, separate from the cache lock.
	/// </summary>
	private Queue<long> chunkKeysToLoad = new Queue<long>();

	/// <summary>
	/// Auto-reset, so each Set releases the regenerating thread's WaitOne once.
	/// </summary>
	private AutoResetEvent chunks_hasChanged = new AutoResetEvent(false);

	private List<ObservedEntity> observedEntities_AddQueue = new List<ObservedEntity>();

	private List<int> observedEntities_RemoveQueue = new List<int>();

	/// <summary>
	/// Scratch list that SendChunksToClients reuses for every entity's packets.
	/// </summary>
	private List<NetPackage> chunkRequestQueue = new List<NetPackage>();

	private List<long> chunkKeyRemoveList = new List<long>();

	private List<long> newChunkKeys = new List<long>();

	private HashSet<long> pendingChunks = new HashSet<long>();

	private HashSet<long> chunkKeysToUnload = new HashSet<long>();

	private List<Vector2i>[] consecutiveChunkRings;

	/// <summary>
	/// The chunk whose copy CopyChunkStep has in progress; it is null between copies.
	/// </summary>
	private Chunk lightingChunk;

	private ChunkGameObject chunkGameObjectCopyingChunk;

	/// <summary>
	/// True when the chunk was already displayed, so the copy finishes in one CreateFromChunkAll
	/// call.
	/// </summary>
	private bool repeatDisplayUpdate;
}
