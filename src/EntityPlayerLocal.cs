using UnityEngine;

/// <summary>
/// The player of this machine: its controls come from PlayerMoveController through
/// movementInput, it carries the camera, and it keeps its spawn state.
/// </summary>
public class EntityPlayerLocal : EntityPlayer, IGUIWindowManagerEnableMouseCallback
{
	public const float WalkSpeed = 1f;

	public const float RunSpeed = 1.6f;

	public MovementInput movementInput = new MovementInput();

	public SpawnPosition lastSpawnPosition = SpawnPosition.Undef;

	public bool isWalkToRunning;

	public bool isSwimming;

	public bool bFirstPersonView = true;

	public Transform cameraTransform;

	public GameUtils.EnumHitDirection lastHitDirection = GameUtils.EnumHitDirection.None;

	private bool cameraAttached = true;

	public ref float rotation => ref rotationYaw;

	protected override void Awake()
	{
		base.Awake();
		Transform cam = transform.Find("Camera");
		if (cam == null)
		{
			cam = new GameObject("Camera").transform;
			cam.parent = transform;
			cam.gameObject.AddComponent<Camera>();
		}
		cameraTransform = cam;
		cameraTransform.localPosition = new Vector3(0f, GetEyeHeight(), 0f);
	}

	/// <summary>
	/// The controls of this frame become the entity's heading and walk; the world's tick moves it.
	/// </summary>
	public void Move()
	{
		float speed = movementInput.running ? RunSpeed : WalkSpeed;
		moveForward = movementInput.moveForward * speed;
		moveStrafe = movementInput.moveStrafe * speed;
		Jumping = movementInput.jump;
		Crouching = movementInput.down;
		isSwimming = IsInWater();
		if (!movementInput.bAltCameraMove)
		{
			// The yaw is kept within one circle, so the controller's clamp to ±360 never stops a turn.
			movementInput.rotationX = movementInput.cameraRotationX = Mathf.DeltaAngle(0f, movementInput.rotationX);
			SetRotation(movementInput.rotationX, -movementInput.rotationY);
		}
		if (cameraTransform != null && cameraAttached)
			cameraTransform.localEulerAngles = new Vector3(-movementInput.cameraRotationY, movementInput.bAltCameraMove ? movementInput.cameraRotationX - rotationYaw : 0f, 0f);
	}

	/// <summary>
	/// From the eyes along the look.
	/// </summary>
	public Ray GetLookRay()
	{
		return new Ray(getHeadPosition(), GetLookVector());
	}

	/// <summary>
	/// Half a block in front of the eyes, a little lower.
	/// </summary>
	public Vector3 GetDropPosition()
	{
		return getHeadPosition() + GetLookVector() * 0.5f + Vector3.down * 0.3f;
	}

	/// <summary>
	/// How far the crosshair opens: wide while moving, narrow while aiming.
	/// </summary>
	public int GetCrosshairOpenArea()
	{
		int area = (Mathf.Abs(moveForward) + Mathf.Abs(moveStrafe) > 0f) ? 20 : 10;
		return AimingGun ? area / 2 : area;
	}

	public void ResetLastTickPos(Vector3 _pos)
	{
		SetLastTickPos(_pos);
	}

	public void SetRespawnPosition(Vector3 _pos)
	{
		motion = Vector3.zero;
		SetPosition(_pos);
	}

	public void SetRespawnRotation(float _yaw, float _pitch)
	{
		movementInput.rotationX = _yaw;
		movementInput.rotationY = -_pitch;
		SetRotation(_yaw, _pitch);
	}

	/// <summary>
	/// Before a respawn the player stops and can no longer steer.
	/// </summary>
	public void BeforePlayerRespawn(RespawnType _type)
	{
		movementInput.Clear();
		moveForward = moveStrafe = 0f;
		motion = Vector3.zero;
		SetControllable(false);
	}

	/// <summary>
	/// After a respawn the player lives again with full health.
	/// </summary>
	public void AfterPlayerRespawn(RespawnType _type, int _unused)
	{
		IsDead = false;
		Health = maxHealth;
		SetRevengeTarget(null);
		if (avatarController != null)
			avatarController.SetAlive();
	}

	/// <summary>
	/// The player's controller takes or ignores the controls.
	/// </summary>
	public void SetControllable(bool _b)
	{
		GetComponent<PlayerMoveController>().SetControllable(_b);
	}

	/// <summary>
	/// A modal window takes the player's control; when the last one shuts, a spawned, living
	/// player gets it back (one waiting to respawn gets it from the respawn).
	/// </summary>
	public void OnGUIWindowManagerMouseEnabled(bool _bEnabled)
	{
		if (_bEnabled)
			SetControllable(false);
		else if (Spawned && !IsDead)
			SetControllable(true);
	}

	public void EnableCamera(bool _b)
	{
		if (cameraTransform != null)
			cameraTransform.gameObject.SetActive(_b);
	}

	public bool IsCameraAttachedToPlayerOrScope()
	{
		return cameraAttached;
	}

	/// <summary>
	/// An attached camera sits at the eyes; a detached one stays where it is and flies.
	/// </summary>
	public void SetCameraAttachedToPlayer(bool _b)
	{
		cameraAttached = _b;
		if (_b && cameraTransform != null)
			cameraTransform.localPosition = new Vector3(0f, GetEyeHeight(), 0f);
	}

	protected override bool isDrivenHere()
	{
		return true;
	}

	/// <summary>
	/// A dead local player waits for its respawn.
	/// </summary>
	public override void OnEntityDeath(Entity2 _killer)
	{
		base.OnEntityDeath(_killer);
		Respawn(_killer != null ? RespawnType.KilledByMonster : RespawnType.KilledByShot);
	}
}
