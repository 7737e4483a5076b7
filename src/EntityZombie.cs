/*
 * Configures zombie entities. They bind the rig's bones by name, paint hit marks onto the avatar
 * texture, add no thrust during hit animations and take their approach speed from a game
 * preference. The look direction uses lookAtPosition unless it is zero, and spawn positions come
 * from a world-wide random search.
 */
using System;
using UnityEngine;

public class EntityZombie : EntityEnemy
{
	public EntityZombie()
	{
	}

	public override void SetModel(string _currentModelName)
	{
		base.SetModel(_currentModelName);
		avatarController.SwitchModelAndView(_currentModelName, false, true);
	}

	protected override void assignBodyParts(string _modelName)
	{
		// Each lookup hangs off an earlier entry, so the whole bone chain must exist; a missing
		// node yields null, and the next Find on it throws.
		bodyParts["biped"] = modelTransform.Find(_modelName);
		bodyParts["Bip001"] = bodyParts["biped"].Find("Bip001");
		bodyParts["Bip001 Pelvis"] = bodyParts["Bip001"].Find("Bip001 Pelvis");
		bodyParts["spine"] = bodyParts["Bip001 Pelvis"].Find("Bip001 Spine");
		bodyParts["Bip001 Spine1"] = bodyParts["spine"].Find("Bip001 Spine1");
		bodyParts["Bip001 L Thigh"] = bodyParts["spine"].Find("Bip001 L Thigh");
		bodyParts["Bip001 R Thigh"] = bodyParts["spine"].Find("Bip001 R Thigh");
		bodyParts["Bip001 L Calf"] = bodyParts["Bip001 L Thigh"].Find("Bip001 L Calf");
		bodyParts["Bip001 R Calf"] = bodyParts["Bip001 R Thigh"].Find("Bip001 R Calf");
		bodyParts["Bip001 Spine2"] = bodyParts["Bip001 Spine1"].Find("Bip001 Spine2");
		bodyParts["Bip001 Spine3"] = bodyParts["Bip001 Spine2"].Find("Bip001 Spine3");
		bodyParts["Bip001 Head"] = bodyParts["Bip001 Spine3"].Find("Bip001 Neck/Bip001 Head");
		bodyParts["Bip001 R UpperArm"] = bodyParts["Bip001 Spine3"].Find("Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm");
		bodyParts["Bip001 L UpperArm"] = bodyParts["Bip001 Spine3"].Find("Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm");
		bodyParts["Bip001 R Forearm"] = bodyParts["Bip001 Spine3"].Find("Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm");
		bodyParts["Bip001 L Forearm"] = bodyParts["Bip001 Spine3"].Find("Bip001 Neck/Bip001 L Clavicle/Bip001 L UpperArm/Bip001 L Forearm");
	}

	public override Vector3 GetSpawnPosition()
	{
		int x;
		int y;
		int z;
		if (world.FindRandomSpawnPointEverywhere(out x, out y, out z))
		{
			// Vector3.zero signals that no spawn point was found.
			return new Vector3((float)x, (float)y, (float)z);
		}
		return Vector3.zero;
	}

	protected override bool isDamagedByLight()
	{
		return false;
	}

	public override void bodyPartHit(string _bodyPart, Vector2 _hitUV)
	{
		Texture2D texture = avatarController.GetTexture();
		if (texture != null)
		{
			// UV maps to pixels, e.g. (0.5, 0.25) on a 256×256 texture hits pixel (128, 64).
			int num = (int)(_hitUV.x * (float)texture.width);
			int num2 = (int)(_hitUV.y * (float)texture.height);
			texture.SetPixel(num, num2, new Color(0.4f, 0f, 0f));
			Color pixel = new Color(0.9f, 0f, 0.3f);
			pixel = texture.GetPixel(num - 1, num2);
			// Each of the four neighbours gets full red with green and blue halved, so the mark is
			// a dark centre inside a brighter red cross.
			pixel.r = 1f;
			pixel.g /= 2f;
			pixel.b /= 2f;
			texture.SetPixel(num - 1, num2, pixel);
			pixel = texture.GetPixel(num + 1, num2);
			pixel.r = 1f;
			pixel.g /= 2f;
			pixel.b /= 2f;
			texture.SetPixel(num + 1, num2, pixel);
			pixel = texture.GetPixel(num, num2 - 1);
			pixel.r = 1f;
			pixel.g /= 2f;
			pixel.b /= 2f;
			texture.SetPixel(num, num2 - 1, pixel);
			pixel = texture.GetPixel(num, num2 + 1);
			pixel.r = 1f;
			pixel.g /= 2f;
			pixel.b /= 2f;
			texture.SetPixel(num, num2 + 1, pixel);
			// Apply uploads the edited pixels; SetPixel and GetPixel need a readable texture.
			texture.Apply();
		}
	}

	public override void MoveWithFactor(float _mStrafe, float _mForward, float _factor)
	{
		if (avatarController != null && avatarController.IsAnimationHitRunning())
		{
			// A zero factor adds no thrust while the hit animation plays.
			_factor = 0f;
		}
		base.MoveWithFactor(_mStrafe, _mForward, _factor);
	}

	protected override bool hasRagdoll()
	{
		return true;
	}

	protected override bool isRagdollActive()
	{
		return true;
	}

	protected override bool isRadiationSensitive()
	{
		return false;
	}

	protected override bool isDetailedHeadBodyColliders()
	{
		return true;
	}

	public override Vector3 GetLookVector()
	{
		// A zero look point means no look target, so the base vector is used instead.
		if (lookAtPosition.Equals(Vector3.zero))
		{
			return base.GetLookVector();
		}
		return lookAtPosition - getHeadPosition();
	}

	public override float GetApproachSpeed()
	{
		// Preference 0 keeps the base speed, 1 uses speedApproach and any other value uses
		// speedApproachNight.
		int @int = GamePrefs.GetInt(EnumGamePrefs.ZombiesRun);
		if (@int == 0)
		{
			return base.GetApproachSpeed();
		}
		if (@int == 1)
		{
			return speedApproach;
		}
		return speedApproachNight;
	}
}
