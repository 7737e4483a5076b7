/*
 * Dialog for the decal on one block face. SetTarget must run first: it records the position and
 * face and copies the block value from the world. DrawWindow then edits that copy's decal flag and
 * texture index. On Ok it sends the copy back with SetBlockRPC and closes.
 */
using System.Reflection;
using UnityEngine;

public class DecalWindow : GUIWindow
{
	private Vector3i blockPos;

	/// <summary>
	/// Working copy of the block. It is changed every frame by the controls but reaches the world
	/// only when Ok is pressed.
	/// </summary>
	private BlockValue blockValue;

	private BlockFace blockFace;

	private GameManager gameManager;

	public static string DecalWindowName = ((MemberInfo)typeof(DecalWindow)).Name;

	public DecalWindow(GameManager _gm) : base(DecalWindow.DecalWindowName, 220, 140, true)
	{
		this.gameManager = _gm;
	}

	public override void DrawWindow(bool _inputActive)
	{
		base.DrawWindow(_inputActive);
		GUILayout.Space(20f);
		GUILayout.BeginVertical(new GUILayoutOption[0]);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Space(20f);
		this.blockValue.hasDecal = GUILayout.Toggle(this.blockValue.hasDecal, " Decal on", new GUILayoutOption[]
		{
			GUILayout.Width(80f)
		});
		GUILayout.EndHorizontal();
		GUILayout.Space(10f);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Space(20f);
		GUILayout.Label("Texture idx:", new GUILayoutOption[]
		{
			GUILayout.Width(80f)
		});
		int textureIdx;
		// Text that doesn't parse leaves the index as it was. A parsed value is cast to byte, so
		// 300 is stored as 44.
		if (int.TryParse(GUILayout.TextField(this.blockValue.decalTexture.ToString(), new GUILayoutOption[]
		{
			GUILayout.Width(40f)
		}), out textureIdx))
		{
			this.blockValue.decalTexture = (byte)textureIdx;
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(10f);
		GUILayout.BeginHorizontal(new GUILayoutOption[0]);
		GUILayout.Space(20f);
		if (base.DrawButton("Ok"))
		{
			// The decal goes on the face the window was opened for. With the decal off, the face
			// is reset to Top.
			if (this.blockValue.hasDecal)
			{
				this.blockValue.decalFace = this.blockFace;
			}
			else
			{
				this.blockValue.decalFace = BlockFace.Top;
			}
			this.gameManager.World.SetBlockRPC(this.blockPos, this.blockValue);
			WindowManager.Close(this);
		}
		GUILayout.EndHorizontal();
		GUILayout.Space(10f);
		GUILayout.EndVertical();
	}

	public void SetTarget(Vector3i _blockPos, BlockFace _blockFace)
	{
		this.blockFace = _blockFace;
		this.blockPos = _blockPos;
		// Reads the current block, so any earlier unsaved edits in the window are discarded.
		this.blockValue = this.gameManager.World.GetBlock(_blockPos);
	}
}
