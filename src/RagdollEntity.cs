/*
 * Switches a character between animation and physics. Init registers a collider per named bone,
 * attaches them and leaves the body animated. EnableRagdoll turns off the Animator, saves each
 * bone's pose, makes the chosen bones physical and queues an impulse at the bone that was hit.
 * Update applies that impulse once. After DisableRagdoll sets a blend time, Update eases the bones
 * back to the saved poses and then hands control back to the Animator. Every method relies on Init
 * having set the entity.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RagdollEntity
{
	private Transform forceTarget;
	private float lerpTimeRemaining;
	protected Transform[] upperBodyRagdollTransform;
	protected Transform[] lowerBodyRagdollTransforms;
	private Entity2 entity;
	private Vector3 forceDirection = Vector3.zero;
	private Vector3 forcePosition = Vector3.zero;
	/// <summary>
	/// Local poses captured when the ragdoll starts; they are the targets for the blend back to
	/// animation.
	/// </summary>
	private Dictionary<string, RagdollEntity.BonePose> savedPoses = new Dictionary<string, RagdollEntity.BonePose>();
	/// <summary>
	/// Keyed by bone name in entity.bodyParts; these keys decide which bones every later method
	/// touches.
	/// </summary>
	private Dictionary<string, RagdollBodyCollider> bodyColliders = new Dictionary<string, RagdollBodyCollider>();
	
	public RagdollEntity()
	{
	}
	
	public void Init(Entity2 _ea)
	{
		entity = _ea;
		// Init must run only once, because Dictionary.Add throws on a key that is already present.
		bodyColliders.Add("biped", new RagdollBodyCollider(new Vector3(0.1f, 1f, 0.03f), new Vector3(0.35f, 0.1f, 0.25f), "E_BP_Limb", string.Empty, false, true, false));
		bodyColliders.Add("Bip001 Pelvis", new RagdollBodyCollider(0.09f, 0.3f, new Vector3(-0.1f, 0.02f, 0f), 0, "E_BP_Body", string.Empty, false, false, true));
		bodyColliders.Add("Bip001 L Thigh", new RagdollBodyCollider(0.04f, 0.2f, new Vector3(-0.1f, 0f, 0f), 0, "E_BP_Limb", string.Empty, false, true, false));
		bodyColliders.Add("Bip001 L Calf", new RagdollBodyCollider(0.05f, 0.18f, new Vector3(-0.088f, 0f, 0f), 0, "E_BP_Limb", string.Empty, false, true, false));
		bodyColliders.Add("Bip001 R Thigh", new RagdollBodyCollider(0.04f, 0.2f, new Vector3(-0.1f, 0f, 0f), 0, "E_BP_Limb", string.Empty, false, true, false));
		bodyColliders.Add("Bip001 R Calf", new RagdollBodyCollider(0.05f, 0.18f, new Vector3(-0.088f, 0f, 0f), 0, "E_BP_Limb", string.Empty, false, true, false));
		bodyColliders.Add("Bip001 Spine1", new RagdollBodyCollider(new Vector3(-0.03f, 0.015f, 0f), new Vector3(0.08f, 0.099f, 0.13f), "E_BP_Limb", "E_BP_Body", true, true, false));
		bodyColliders.Add("Bip001 Head", new RagdollBodyCollider(0.055f, new Vector3(-0.05f, 0.005f, 0f), "E_BP_Head", "E_BP_Head", true, true, true));
		bodyColliders.Add("Bip001 R UpperArm", new RagdollBodyCollider(0.032f, 0.116f, new Vector3(-0.058f, 0f, 0f), 0, "E_BP_Limb", string.Empty, true, true, false));
		bodyColliders.Add("Bip001 R Forearm", new RagdollBodyCollider(0.025f, 0.184f, new Vector3(-0.092f, 0f, 0f), 0, "E_BP_Limb", string.Empty, true, true, false));
		bodyColliders.Add("Bip001 L UpperArm", new RagdollBodyCollider(0.032f, 0.116f, new Vector3(-0.058f, 0f, 0f), 0, "E_BP_Limb", string.Empty, true, true, false));
		bodyColliders.Add("Bip001 L Forearm", new RagdollBodyCollider(0.025f, 0.184f, new Vector3(-0.092f, 0f, 0f), 0, "E_BP_Limb", string.Empty, true, true, false));
		upperBodyRagdollTransform = new Transform[]
		{
			entity.bodyParts["Bip001 Spine1"],
			entity.bodyParts["Bip001 Head"],
			entity.bodyParts["Bip001 L UpperArm"],
			entity.bodyParts["Bip001 R UpperArm"],
			entity.bodyParts["Bip001 L Forearm"],
			entity.bodyParts["Bip001 R Forearm"]
		};
		lowerBodyRagdollTransforms = new Transform[]
		{
			entity.bodyParts["biped"],
			entity.bodyParts["Bip001 L Thigh"],
			entity.bodyParts["Bip001 R Thigh"],
			entity.bodyParts["Bip001 L Calf"],
			entity.bodyParts["Bip001 R Calf"]
		};
		foreach (string text in bodyColliders.Keys)
		{
			Transform transform = entity.bodyParts[text];
			// A bone missing from the body is logged and left without a collider.
			if (transform == null)
			{
				Debug.LogError("Body part " + text + " not found in " + entity.transform);
			}
			else
			{
				bodyColliders[text].AttachCollider(transform, entity.transform);
			}
		}
		// Starts in the animated state with no blend running.
		DisableRagdoll(0f);
	}
	
	public void Update()
	{
		if (this.forceTarget != null)
		{
			// Applies an impulse of 20 times the damage direction at the hit point once, then
			// clears the target.
			this.forceTarget.rigidbody.AddForceAtPosition(this.forceDirection * 20f, this.forcePosition, ForceMode.Impulse);
			this.forceTarget = null;
		}
		if (this.lerpTimeRemaining > 0f)
		{
			foreach (string text in this.savedPoses.Keys)
			{
				Transform transform = this.entity.bodyParts[text];
				// Each frame closes deltaTime*6 of the remaining gap, about 10% at 60 frames per
				// second.
				transform.localPosition = Vector3.Lerp(transform.localPosition, this.savedPoses[text].vec, Time.deltaTime * 6f);
				transform.localRotation = Quaternion.Lerp(transform.localRotation, this.savedPoses[text].quat, Time.deltaTime * 6f);
			}
			this.lerpTimeRemaining -= Time.deltaTime;
			// When the blend time runs out, the avatar leaves ragdoll mode and the Animator
			// resumes.
			if (this.lerpTimeRemaining <= 0f)
			{
				this.entity.avatarController.SetRagdollEnabled(false);
				this.entity.bodyParts["biped"].gameObject.GetComponent<Animator>().enabled = true;
			}
		}
	}
	
	public void EnableRagdoll(bool _bOnlyUpperBody, DamageSource _damageSource)
	{
		GameUtils.SetCollidersEnabled(this.entity.bodyParts["biped"], true);
		this.entity.avatarController.SetRagdollEnabled(true);
		// Cancels any blend still running from an earlier DisableRagdoll.
		this.lerpTimeRemaining = 0f;
		this.entity.bodyParts["biped"].gameObject.GetComponent<Animator>().cullingMode = AnimatorCullingMode.AlwaysAnimate;
		this.entity.bodyParts["biped"].gameObject.GetComponent<Animator>().enabled = false;
		string text = (_damageSource == null) ? null : _damageSource.GetBodyPartName();
		// Tag of the bone that was hit, or null when there is no damage source or body part name.
		string text2 = (text != null && this.entity.bodyParts[text] != null) ? this.entity.bodyParts[text].tag : null;
		this.savedPoses.Clear();
		foreach (string text3 in this.bodyColliders.Keys)
		{
			RagdollBodyCollider ragdollBodyCollider = this.bodyColliders[text3];
			Transform transform = this.entity.bodyParts[text3];
			if (transform != null)
			{
				this.savedPoses[text3] = new RagdollEntity.BonePose(transform.localRotation, transform.localPosition);
				// For upper body only, a bone takes part only if it is marked both for ragdoll and
				// as upper body. Bones that don't take part stay kinematic without gravity.
				bool flag = (_bOnlyUpperBody) ? (ragdollBodyCollider.bUseForRagdoll && ragdollBodyCollider.bUpperBody) : ragdollBodyCollider.bUseForRagdoll;
				transform.rigidbody.isKinematic = !flag;
				transform.rigidbody.useGravity = flag;
				if (transform.collider)
				{
					transform.collider.enabled = flag;
				}
				// Picks the bone whose hit tag matches the tag of the hit part; if several match,
				// the last one wins. Upper-body-only hits push 1.5 times harder.
				if (flag && _damageSource != null && text2 != null && ragdollBodyCollider.hitTag.Equals(text2))
				{
					this.forceTarget = transform;
					this.forceDirection = ((!_bOnlyUpperBody) ? _damageSource.GetDirection() : (1.5f * _damageSource.GetDirection()));
					this.forcePosition = _damageSource.GetHitPosition();
				}
			}
		}
	}
	
	public void DisableRagdoll(float _timeToLerpFromRagdollToAnimations)
	{
		foreach (string text in this.bodyColliders.Keys)
		{
			RagdollBodyCollider ragdollBodyCollider = this.bodyColliders[text];
			Transform transform = this.entity.bodyParts[text];
			if (!(transform == null))
			{
				// Every bone goes kinematic; colliders stay on only for bones marked for
				// collision.
				transform.rigidbody.isKinematic = true;
				transform.rigidbody.useGravity = false;
				if (transform.collider)
				{
					transform.collider.enabled = ragdollBodyCollider.bUseForCollision;
				}
			}
		}
		// Update counts this down; with 0 no blend runs.
		this.lerpTimeRemaining = _timeToLerpFromRagdollToAnimations;
	}
	
	/// <summary>
	/// One bone's saved local rotation and position.
	/// </summary>
	private struct BonePose
	{
		public Vector3 vec;
		public Quaternion quat;
		
		public BonePose(Quaternion _quat, Vector3 _vec)
		{
			quat = _quat;
			vec = _vec;
		}
	}
}
