/*
 * On click, calls TakeAll on the assigned transform's NGuiInvGridLootContainer; does nothing if
 * either is absent.
 */
using UnityEngine;

public class NGuiButtonTakeAllLoot : MonoBehaviour
{
	public Transform InvGridLootContainer;

	protected void OnClick()
	{
		if (InvGridLootContainer != null &&
			InvGridLootContainer.GetComponent<NGuiInvGridLootContainer>() != null)
		{
			InvGridLootContainer.GetComponent<NGuiInvGridLootContainer>().TakeAll();
		}
	}
}
