/*
 * A value type describing one particle spawn request, together with a static registry of effect
 * prefabs. The constructors chain so every field gets a default: the (type, position, light) form
 * sets white color, identity rotation and null references. The string-named forms pass through
 * ParticleType.possibleCustom before storing the name. LoadParticleEffects must run before
 * GetDynamicParticleEffect, which finds prefabs by their full resource name.
 */
using System.Collections.Generic;
using UnityEngine;

public struct ParticleEffect
{
	private const string ParticlePrefix = "p_";

	public ParticleType type;

	public Vector3 pos;

	public Quaternion rot;

	public Color color;

	public Transform parentTransform;

	public float lightValue;

	public string name;

	public string soundName;

	public bool bCreateColliders;

	public ParticleEffect(ParticleType _type, Vector3 _pos, float _lightValue)
	{
		type = _type;
		pos = _pos;
		lightValue = _lightValue;
		color = Color.white;
		rot = Quaternion.identity;
		parentTransform = null;
		name = null;
		soundName = null;
		bCreateColliders = false;
	}

	public ParticleEffect(ParticleType _type, Vector3 _pos, float _lightValue, Color _color, Transform _parentTransform)
		: this(_type, _pos, _lightValue, _color)
	{
		parentTransform = _parentTransform;
	}

	public ParticleEffect(ParticleType _type, Vector3 _pos, float _lightValue, Color _color, string _soundName, Transform _parentTransform)
		: this(_type, _pos, _lightValue, _color)
	{
		parentTransform = _parentTransform;
		soundName = _soundName;
	}

	public ParticleEffect(string _name, Vector3 _pos, float _lightValue, Color _color)
		: this(_name, _pos, _lightValue, _color, null, null, false)
	{
	}

	/// <summary>
	/// This chains through the named constructor, which leaves rot at identity, so rot has to be
	/// assigned afterward.
	/// </summary>
	public ParticleEffect(string _name, Vector3 _pos, Quaternion _rot, float _lightValue, Color _color, string _soundName, Transform _parentTransform)
		: this(_name, _pos, _lightValue, _color, _soundName, _parentTransform, false)
	{
		rot = _rot;
	}

	public ParticleEffect(string _name, Vector3 _pos, float _lightValue, Color _color, string _soundName, Transform _parentTransform, bool _bCreateColliders)
		: this(ParticleType.possibleCustom, _pos, _lightValue, _color)
	{
		name = _name;
		soundName = _soundName;
		parentTransform = _parentTransform;
		bCreateColliders = _bCreateColliders;
	}

	public ParticleEffect(ParticleType _type, Vector3 _pos, float _lightValue, Color _color)
		: this(_type, _pos, _lightValue)
	{
		color = _color;
	}

	private static Dictionary<string, Transform> particleEffects = new Dictionary<string, Transform>();

	public static void LoadParticleEffects()
	{
		// Clearing first lets a reload replace the registry. Only Transforms whose names start
		// with the prefix are kept, and two assets with the same name would make Add throw.
		particleEffects.Clear();
		object[] array = Resources.LoadAll("ParticleEffects", typeof(Transform));
		foreach (object obj in array)
		{
			string name = ((Object)(Transform)obj).name;
			if (name.StartsWith(ParticlePrefix))
			{
				particleEffects.Add(name, (Transform)obj);
			}
		}
	}

	public static Transform GetDynamicParticleEffect(string _name)
	{
		// Callers pass the name without the prefix, so "fire" looks up "p_fire". A miss logs an
		// error and returns null, so callers must check the result.
		if (particleEffects.ContainsKey(ParticlePrefix + _name))
		{
			return particleEffects[ParticlePrefix + _name];
		}
		Debug.LogError("Cannot create particle effect with name 'p_" + _name + "'. You have to add it to Resources/ParticleEffects");
		return null;
	}
}
