/*
 * Notifies nearby entities of sounds registered as noisy. A static table, created by InitStatic
 * and filled through AddNoisySound, maps lowercased clip names to a priority, range and lifetime.
 * OnSoundPlayedAtPosition looks up the played clip and calls OnNoiseNearby on each entity in range
 * other than the one that made the sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NoiseManager {
	public struct Noise {
		public string Source;
		public int Prio;
		public int Range;
		public int ValidTicks;

		public Noise(string _source, int _prio, int _range, int _validTicks) {
			this.Source = _source;
			this.Prio = _prio;
			this.Range = _range;
			this.ValidTicks = _validTicks;
		}
	}

	private static Dictionary<string, NoiseManager.Noise> noisySounds;
	private World world;
	private AudioManager audioManager;

	public NoiseManager(World _world, AudioManager _audioManager) {
		this.world = _world;
		this.audioManager = _audioManager;
	}

	public static void InitStatic() {
		NoiseManager.noisySounds = new Dictionary<string, NoiseManager.Noise>();
	}

	public static void Cleanup() {
		NoiseManager.noisySounds.Clear();
	}

	public static void AddNoisySound(string _name, NoiseManager.Noise _noise) {
		// Names are lowercased here and again at lookup, so matching ignores case; adding the same
		// name twice throws from Dictionary.Add.
		NoiseManager.noisySounds.Add(_name.ToLower(), _noise);
	}

	public void OnSoundPlayedAtPosition(int _entityThatCausedSound, Vector3 _position, int _audioClip) {
		string clipName = this.audioManager.GetAudioClipName(_audioClip);
		if (clipName == null) {
			return;
		}
		Noise noise;
		if (!noisySounds.TryGetValue(clipName.ToLower(), out noise)) {
			return;
		}
		Vector3i blockPos = World.WorldToBlockPos(_position);
		Chunk chunkFromWorldPos = this.world.GetChunkFromWorldPos(blockPos);
		if (chunkFromWorldPos == null) {
			return;
		}
		int rangeSq = noise.Range * noise.Range;
		// Searches only the 5 by 5 chunks around the sound and three vertical sections (y >> 4,
		// plus one below and one above), so entities outside that box are not considered, whatever
		// the range.
		for (int i = chunkFromWorldPos.X - 2; i <= chunkFromWorldPos.X + 2; i++) {
			for (int j = chunkFromWorldPos.Z - 2; j <= chunkFromWorldPos.Z + 2; j++) {
				Chunk chunk = this.world.GetChunk(i, 0, j);
				if (chunk != null) {
					for (int k = (blockPos.y >> 4) - 1; k <= (blockPos.y >> 4) + 1; k++) {
						if (k >= 0 && k < chunk.entityLists.Length && chunk.entityLists[k] != null) {
							foreach (Entity entity in chunk.entityLists[k]) {
								if (entity.entityId != _entityThatCausedSound) {
									double distSq = entity.GetDistanceSq(_position);
									// Comparing squared distances avoids a square root: range 10
									// gives 100, so an entity 9 units away (81) is notified.
									if (distSq <= (double)rangeSq) {
										entity.OnNoiseNearby(_position, noise);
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
