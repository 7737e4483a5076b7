/*
 * Moves the highlight marker to the player's held quick-access slot each frame. The grid attaches
 * to the controlled player's inventory as soon as that player exists.
 */
using UnityEngine;

public class NGuiInvGridQuickAccess : NGuiInvGridInventory
{
	/// <summary>
	/// Horizontal spacing between slots in local units.
	/// </summary>
	private const float slotDistance = 127f;
	private float transformLocalPosX;

	public Transform TransformHighlightSlot;

	private GameManager gameManager;

	protected void Start()
	{
		this.gameManager = (GameManager)FindObjectOfType(typeof(GameManager));

		if (TransformHighlightSlot != null)
		{
			// The marker's starting x is slot 0's position, and all other slots are offsets from
			// it.
			transformLocalPosX = TransformHighlightSlot.localPosition.x;
		}
	}

	protected void Update()
	{
		if (TransformHighlightSlot == null)
		{
			return;
		}

		if (attachedInventory == null && gameManager.playerSpawnManager.ControlledPlayer != null)
		{
			SetInventory(gameManager.playerSpawnManager.ControlledPlayer.inventory);
		}

		if (attachedInventory != null && attachedInventory.holdingItemIdx >= 0)
		{
			TransformHighlightSlot.gameObject.SetActive(true);
			// For example, holdingItemIdx 2 places the marker 254 units right of slot 0.
			TransformHighlightSlot.localPosition = new Vector3(transformLocalPosX + (this.attachedInventory.holdingItemIdx * slotDistance), TransformHighlightSlot.localPosition.y, TransformHighlightSlot.localPosition.z);
		}
		else
		{
			// A negative holding index hides the marker.
			TransformHighlightSlot.gameObject.SetActive(false);
		}
	}
}
