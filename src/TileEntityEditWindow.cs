/*
 * Edit dialog for a tile entity chosen with SetTarget. For a sound emitter, DrawWindow shows
 * integer fields for dXZ, dYm and dYp and a button labelled with the current clip. For an item
 * spawner, it shows the item type and an integer spawn-duration field. Edits are written straight
 * into the tile entity object as soon as the text parses, and Ok only closes the window.
 */
using System.Reflection;
using UnityEngine;

public class TileEntityEditWindow : GUIWindow
{
	private SoundEmitterBlock soundEmitter;

	private ItemSpawnerBlock itemSpawner;

	public static string TileEntityEditWindowName = ((MemberInfo)typeof(TileEntityEditWindow)).Name;

	public TileEntityEditWindow(GameManager _gm) : base(TileEntityEditWindow.TileEntityEditWindowName, 240, 180, true)
	{
	}

	public override void DrawWindow(bool _inputActive)
	{
		base.DrawWindow(_inputActive);
		GUILayout.Space(20f);
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		// SetTarget sets at most one of the two targets. If neither is set, only the Ok button is
		// drawn.
		if (this.soundEmitter != null)
		{
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.Space(20f);
			GUILayout.Label("dXZ:", new GUILayoutOption[]
			{
				GUILayout.Width(80f)
			});
			int dXZ;
			// TextField returns its text every frame, so the value is reparsed and reassigned each
			// draw. Text that doesn't parse leaves the last good value in place.
			if (int.TryParse(GUILayout.TextField(this.soundEmitter.dXZ.ToString(), new GUILayoutOption[]
			{
				GUILayout.Width(80f)
			}), out dXZ))
			{
				this.soundEmitter.dXZ = dXZ;
			}
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.Space(20f);
			GUILayout.Label("dYm:", new GUILayoutOption[]
			{
				GUILayout.Width(80f)
			});
			int dYm;
			if (int.TryParse(GUILayout.TextField(this.soundEmitter.dYm.ToString(), new GUILayoutOption[]
			{
				GUILayout.Width(80f)
			}), out dYm))
			{
				this.soundEmitter.dYm = dYm;
			}
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.Space(20f);
			GUILayout.Label("dYp:", new GUILayoutOption[]
			{
				GUILayout.Width(80f)
			});
			int dYp;
			if (int.TryParse(GUILayout.TextField(this.soundEmitter.dYp.ToString(), new GUILayoutOption[]
			{
				GUILayout.Width(80f)
			}), out dYp))
			{
				this.soundEmitter.dYp = dYp;
			}
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.Space(20f);
			if (base.DrawButton("Change Sound " + this.soundEmitter.audioClip))
			{
			}
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
		}
		else if (this.itemSpawner != null)
		{
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.Space(20f);
			// The item type is shown read-only; nothing in this window changes it.
			GUILayout.Label("Item: " + this.itemSpawner.itemValueToSpawn.type, new GUILayoutOption[]
			{
				GUILayout.Width(200f)
			});
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
			GUILayout.BeginHorizontal(new GUILayoutOption[0]);
			GUILayout.Space(20f);
			GUILayout.Label("Duration:", new GUILayoutOption[]
			{
				GUILayout.Width(80f)
			});
			int duration;
			// The shown value is the duration cut to an int and is parsed back every frame, so a
			// stored 2.5 becomes 2 as soon as the window draws.
			if (int.TryParse(GUILayout.TextField(((int)this.itemSpawner.spawnDuration).ToString(), new GUILayoutOption[]
			{
				GUILayout.Width(40f)
			}), out duration))
			{
				this.itemSpawner.spawnDuration = duration;
			}
			GUILayout.EndHorizontal();
			GUILayout.Space(10f);
		}
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Space(20f);
		if (base.DrawButton("Ok"))
		{
			WindowManager.Close(this);
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(10f);
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Both targets are cleared first so a previous target never carries over. Any other tile
	/// entity type leaves both null.
	/// </summary>
	public void SetTarget(TileEntity _te)
	{
		this.soundEmitter = null;
		this.itemSpawner = null;
		if (_te is SoundEmitterBlock)
		{
			this.soundEmitter = (SoundEmitterBlock)_te;
			// Returning here keeps the spawner check from running once the emitter matched.
			return;
		}
		if (_te is ItemSpawnerBlock)
		{
			this.itemSpawner = (ItemSpawnerBlock)_te;
		}
	}
}
