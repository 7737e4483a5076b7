using UnityEngine;

/// <summary>
/// A hostile creature: its model and body parts, its ragdoll and its avatar.
/// </summary>
public class EntityEnemy : EntityMovement
{
	public Transform modelTransform;

	public GameManager gameManager;

	protected RagdollEntity ragdoll;

	private string currentModelName;

	public Vector3 lookAtPosition
	{
		get
		{
			return GetLookPosition();
		}
	}

	protected virtual void Awake()
	{
		width = 0.6f;
		depth = 0.6f;
		height = 1.8f;
	}

	public override void OnAddedToWorld()
	{
		base.OnAddedToWorld();
		gameManager = world.GetGameManager();
		EntityClass ec;
		if (EntityClass.list.TryGetValue(entityClass, out ec) && ec.Properties.Values.ContainsKey("Model"))
			SetModel(ec.Properties.Values["Model"]);
	}

	/// <summary>
	/// Puts the model of that name under the entity (none when the data has no such model) and
	/// finds its bones.
	/// </summary>
	public virtual void SetModel(string _currentModelName)
	{
		currentModelName = _currentModelName;
		if (avatarController == null)
			avatarController = gameObject.GetComponent<AvatarController>() ?? gameObject.AddComponent<AvatarController>();
		Object prefab = Resources.Load("Entities/" + _currentModelName);
		if (!(prefab is GameObject))
			return;
		GameObject model = (GameObject)Object.Instantiate(prefab);
		model.name = _currentModelName;
		modelTransform = new GameObject("Graphics").transform;
		modelTransform.parent = transform;
		model.transform.parent = modelTransform;
		assignBodyParts(_currentModelName);
		if (hasRagdoll())
		{
			ragdoll = new RagdollEntity();
			ragdoll.Init(this);
		}
	}

	protected virtual void assignBodyParts(string _modelName)
	{
	}

	/// <summary>
	/// Where a creature of this kind may appear; zero when nowhere.
	/// </summary>
	public virtual Vector3 GetSpawnPosition()
	{
		return Vector3.zero;
	}

	public virtual void bodyPartHit(string _bodyPart, Vector2 _hitUV)
	{
	}

	protected virtual bool isDamagedByLight()
	{
		return true;
	}

	protected virtual bool hasRagdoll()
	{
		return false;
	}

	protected virtual bool isRagdollActive()
	{
		return false;
	}

	protected virtual bool isRadiationSensitive()
	{
		return true;
	}

	protected virtual bool isDetailedHeadBodyColliders()
	{
		return false;
	}

	/// <summary>
	/// The model and its parts go to the render layer.
	/// </summary>
	public void SetModelLayer(int _layer)
	{
		setLayer(transform, _layer);
	}

	private static void setLayer(Transform _t, int _layer)
	{
		_t.gameObject.layer = _layer;
		for (int i = 0; i < _t.childCount; i++)
			setLayer(_t.GetChild(i), _layer);
	}

	public override bool DamageEntity(DamageSource _damageSource, int _strength, bool _isCriticalHit)
	{
		if (!base.DamageEntity(_damageSource, _strength, _isCriticalHit))
			return false;
		string part = _damageSource.GetBodyPartName();
		if (part != null)
			bodyPartHit(part, Vector2.zero);
		if (avatarController != null)
			avatarController.StartAnimationHit(part == "Bip001 Head", 0, _strength);
		if (IsDead && ragdoll != null && isRagdollActive())
			ragdoll.EnableRagdoll(false, _damageSource);
		return true;
	}

	/// <summary>
	/// The avatar follows the walk, the special attack and the ragdoll.
	/// </summary>
	public override void OnUpdateEntity()
	{
		base.OnUpdateEntity();
		if (isEntityRemote || !IsAlive())
			return;
		if (avatarController != null)
			avatarController.SetWalkingSpeed(moveForward);
		if (SpecialAttack2 && avatarController != null && !avatarController.IsAnimationSpecialAttack2Playing())
			avatarController.StartAnimationSpecialAttack2();
		if (ragdoll != null)
			ragdoll.Update();
	}
}
