/*
 * Debug keyboard controls and god-mode movement for the local player. CheckAdditionalGameControls
 * is polled with the world and reacts to key presses. The movement methods write straight to the
 * entity's motion and position instead of going through normal physics.
 */
using UnityEngine;

public class DebugInterfaceTemp : DebugInterface
{
	public DebugInterfaceTemp()
	{
	}
	
	public override void CheckAdditionalGameControls(World _world)
	{
		// Needs cheat mode; input slot 15 toggles god mode on the local player.
		if (GameStats.GetBool(EnumGameStats.IsCheatMode) && CustomInputs.Instance.isInputDown[15])
		{
			AudioManager.PlayButtonClick();
			_world.GetLocalPlayer().godMode = !_world.GetLocalPlayer().godMode;
		}
		if (!Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			AudioManager.PlayButtonClick();
			// Toggles pause: a positive scale becomes 0, and 0 becomes 1 - 0 = 1.
			if (Time.timeScale > 0f)
			{
				Time.timeScale = 0f;
			}
			else
			{
				Time.timeScale = 1f - Time.timeScale;
			}
		}
		if (!Input.GetKeyDown(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.KeypadMinus))
		{
			AudioManager.PlayButtonClick();
			// Steps of 0.05, clamped to the range 0 to 2 by this and the plus key.
			Time.timeScale = Mathf.Max(Time.timeScale - 0.05f, 0f);
		}
		if (!Input.GetKeyDown(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.KeypadPlus))
		{
			AudioManager.PlayButtonClick();
			Time.timeScale = Mathf.Min(Time.timeScale + 0.05f, 2f);
		}
		if (!Input.GetKeyDown(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.KeypadMultiply))
		{
			AudioManager.PlayButtonClick();
			GamePrefs.Set(EnumGamePrefs.DebugStopEnemiesMoving, !GamePrefs.GetBool(EnumGamePrefs.DebugStopEnemiesMoving));
		}
	}
	
	public override bool IsDebugMenuEnabled()
	{
		return true;
	}
	
	public override void MoveGodMode(MovementInput movementInput, Entity2 _entity)
	{
		if (movementInput.jump)
		{
			_entity.motion.y = 0.3f;
		}
		// Down is checked after jump, so holding both moves down at -0.3; running triples either
		// value, to 0.9.
		if (movementInput.down)
		{
			_entity.motion.y = -0.3f;
		}
		if (_entity.MovementRunning)
		{
			_entity.motion.y *= 3f;
		}
	}
	
	public override void GodModeMoveEntity(Entity2 _entity, float _moveForward, float _moveStrafe)
	{
		_entity.MoveRelative(_moveStrafe, _moveForward, 1f);
		if (_entity.MovementRunning)
		{
			_entity.motion.x *= 3f;
			_entity.motion.z *= 3f;
		}
		// Motion is added to position and then zeroed, so no movement carries over between calls.
		_entity.SetPosition(_entity.position + _entity.motion);
		_entity.motion = Vector3.zero;
	}
	
	public override void GodModeMoveEntityFree(Entity _entity, float _mForward, float _mStrafe)
	{
		if (Mathf.Abs(_mStrafe) > 0.01f || Mathf.Abs(_mForward) > 0.01f || Mathf.Abs(_entity.motion.x) > 0.005f || Mathf.Abs(_entity.motion.z) > 0.005f)
		{
			float num = Mathf.Sin(-_entity.rotationYaw * 3.14159274f / 180f);
			float num2 = Mathf.Cos(-_entity.rotationYaw * 3.14159274f / 180f);
			if (Mathf.Abs(_mStrafe) > 0.01f || Mathf.Abs(_mForward) > 0.01f)
			{
				float num3 = 0.3f;
				// Inputs are reduced to their sign, so any deflection past 0.01 gives the full
				// speed of 0.3.
				_mStrafe = ((Mathf.Abs(_mStrafe) > 0.01f) ? Mathf.Sign(_mStrafe) : 0f);
				_mForward = ((Mathf.Abs(_mForward) > 0.01f) ? Mathf.Sign(_mForward) : 0f);
				// Rotates the input by yaw. At yaw 0, forward gives z 0.3; at yaw 90, sin is -1
				// and cos is 0, so forward gives x 0.3.
				_entity.motion.x = (_mStrafe * num2 - _mForward * num) * num3;
				_entity.motion.z = (_mForward * num2 + _mStrafe * num) * num3;
			}
		}
		// Reset on every call so fall distance never builds up in god mode.
		_entity.fallDistance = 0f;
	}
	
	public override bool IsGodMode(Entity2 _entity)
	{
		return _entity.godMode;
	}

}
