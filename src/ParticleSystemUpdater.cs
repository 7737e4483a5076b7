/*
 * Keeps a list of particle transforms that follow a given position and rotation. Add stores a
 * transform and emits an initial burst of 10 particles. Each Update drops entries whose transform
 * or particle system is gone, destroys the object of any particle system that is no longer alive,
 * and moves the living ones to the new pose. Entries marked update-once are dropped after their
 * first Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParticleSystemUpdater
{
	public void Add (Transform _newParticle, bool _bUpdateOnlyOnce)
	{
		if (_newParticle != null) {
			this.ps.Add (new ParticleSystemUpdater.ParticleEntry (_newParticle, _bUpdateOnlyOnce));
			_newParticle.particleSystem.Emit (10);
		}
	}

	public void Update (Vector3 _pos, Quaternion _rot)
	{
		// toRemove collects entries during the loop and they are removed from ps afterwards,
		// because Remove matches entries by their transform.
		this.toRemove.Clear ();
		for (int i = 0; i < this.ps.Count; i++) {
			ParticleSystemUpdater.ParticleEntry psInst = this.ps [i];
			if (psInst.trans == null || psInst.trans.particleSystem == null) {
				this.ps.RemoveAt (i);
			} else {
				if (!psInst.trans.particleSystem.IsAlive ()) {
					if (psInst.trans != null && psInst.trans.gameObject != null) {
						UnityEngine.Object.Destroy (psInst.trans.gameObject);
					}
					this.toRemove.Add (psInst);
				} else {
					psInst.trans.position = _pos;
					psInst.trans.rotation = _rot;
				}
				// An update-once entry is still moved or destroyed above in this pass before it is
				// dropped.
				if (psInst.bUpdateOnlyOnce) {
					this.toRemove.Add (psInst);
				}
			}
		}
		foreach (ParticleSystemUpdater.ParticleEntry item in this.toRemove) {
			this.ps.Remove (item);
		}
	}

	private List<ParticleSystemUpdater.ParticleEntry> ps = new List<ParticleSystemUpdater.ParticleEntry> ();

	/// <summary>
	/// Reused each Update as scratch space for entries to drop.
	/// </summary>
	private List<ParticleSystemUpdater.ParticleEntry> toRemove = new List<ParticleSystemUpdater.ParticleEntry> ();

	private struct ParticleEntry
	{
		public ParticleEntry (Transform _t, bool _b)
		{
			this = default(ParticleSystemUpdater.ParticleEntry);
			this.trans = _t;
			this.bUpdateOnlyOnce = _b;
		}

		/// <summary>
		/// Two entries are equal when they refer to the same transform object, whatever their
		/// update-once flags.
		/// </summary>
		public override bool Equals (object _other)
		{
			if (!(_other is ParticleSystemUpdater.ParticleEntry)) {
				return false;
			}
			return object.ReferenceEquals (this.trans, ((ParticleSystemUpdater.ParticleEntry)_other).trans);
		}

		public override int GetHashCode ()
		{
			return this.trans.GetHashCode ();
		}

		public Transform trans;

		public bool bUpdateOnlyOnce;
	}
}
