using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The avatar of an entity without animation art: each animation runs for its length in seconds
/// from its start; the rest is the state the model would show.
/// </summary>
public class AvatarController : MonoBehaviour, IAvatarController
{
	/// <summary>
	/// Every animation lasts 0.5 s. One started at Time.time 10.0 plays while the time is below
	/// 10.5.
	/// </summary>
	private const float AnimationLength = 0.5f;

	/// <summary>
	/// This holds the end time per animation name. Starting one again overwrites its entry and so
	/// restarts it.
	/// </summary>
	private Dictionary<string, float> animationEnd = new Dictionary<string, float>();

	private Texture2D texture;

	public string modelName;

	public bool bFPV;

	public bool bMale;

	public bool alive = true;

	public float walkingSpeed;

	public float headNick, headYaw, rightArmAngle, leftArmAngle;

	public bool aiming, crouching, visible = true, ragdollEnabled;

	public Transform rightHandItem;

	public Vector3 lookPosition;

	private void start(string _name)
	{
		animationEnd[_name] = Time.time + AnimationLength;
	}

	private bool playing(string _name)
	{
		float end;
		// A name that was never started is not playing.
		return animationEnd.TryGetValue(_name, out end) && Time.time < end;
	}

	public void SwitchModelAndView(string _modelName, bool _bFPV, bool _bMale)
	{
		modelName = _modelName;
		bFPV = _bFPV;
		bMale = _bMale;
	}

	public bool IsAnimationAttackPlaying()
	{
		return playing("Attack");
	}

	public void StartAnimationAttack()
	{
		start("Attack");
	}

	public bool IsAnimationUsePlaying()
	{
		return playing("Use");
	}

	public void StartAnimationUse()
	{
		start("Use");
	}

	public bool IsAnimationSpecialAttackPlaying()
	{
		return playing("SpecialAttack");
	}

	public void StartAnimationSpecialAttack()
	{
		start("SpecialAttack");
	}

	public bool IsAnimationSpecialAttack2Playing()
	{
		return playing("SpecialAttack2");
	}

	public void StartAnimationSpecialAttack2()
	{
		start("SpecialAttack2");
	}

	public bool IsAnimationRagingPlaying()
	{
		return playing("Raging");
	}

	public void StartAnimationRaging()
	{
		start("Raging");
	}

	public void StartAnimationReloading()
	{
		start("Reloading");
	}

	public void StartAnimationJumping()
	{
		start("Jumping");
	}

	public void StartAnimationFiring()
	{
		start("Firing");
	}

	public void StartAnimationHit(bool _bHead, int _dir, int _hitDamage)
	{
		// Head, direction and damage do not change how long the hit plays.
		start("Hit");
	}

	public bool IsAnimationHitRunning()
	{
		return playing("Hit");
	}

	public void StartDeathAnimation()
	{
		alive = false;
		start("Death");
	}

	public void SetAlive()
	{
		alive = true;
		// Clearing drops every end time, Death included, so nothing counts as playing after
		// revival.
		animationEnd.Clear();
	}

	public Texture2D GetTexture()
	{
		return texture;
	}

	public Texture2D SetSkinTexture(Texture2D _newTexture, bool _bMakeACopy)
	{
		// A copy is made only when asked and when there is a texture to copy. The kept texture is
		// the one returned.
		texture = _bMakeACopy && _newTexture != null ? (Texture2D)Object.Instantiate(_newTexture) : _newTexture;
		return texture;
	}

	public void SetWalkingSpeed(float _f)
	{
		walkingSpeed = _f;
	}

	public void SetHeadAngles(float _nick, float _yaw)
	{
		headNick = _nick;
		headYaw = _yaw;
	}

	public void SetArmsAngles(float _rightArmAngle, float _leftArmAngle)
	{
		rightArmAngle = _rightArmAngle;
		leftArmAngle = _leftArmAngle;
	}

	public void SetAiming(bool _bEnable)
	{
		aiming = _bEnable;
	}

	public void SetCrouching(bool _bEnable)
	{
		crouching = _bEnable;
	}

	public void SetVisible(bool _b)
	{
		visible = _b;
	}

	public void SetRagdollEnabled(bool _b)
	{
		ragdollEnabled = _b;
	}

	public void SetInRightHand(Transform _transform)
	{
		rightHandItem = _transform;
		// A null argument clears the field and leaves the previous item's parent as it was.
		if (_transform != null)
			_transform.parent = transform;
	}

	public Transform GetRightHandTransform()
	{
		return rightHandItem;
	}

	public Transform GetHead()
	{
		// The head is the avatar's own transform.
		return transform;
	}

	public void SetLookPosition(Vector3 _pos)
	{
		lookPosition = _pos;
	}
}
