/*
 * Latches a jump request until ApplyJump copies it to the entity's Jumping flag and clears it.
 */
using UnityEngine;
public class EntityJumpHelper
{
	private Entity2 entity;
	private bool isJumping;
	
	public EntityJumpHelper(Entity2 _ea)
	{
		this.isJumping = false;
		this.entity = _ea;
	}
	
	public void SetJumping()
	{
		this.isJumping = true;
	}
	
	public void ApplyJump()
	{
		this.entity.Jumping = this.isJumping;
		this.isJumping = false;
	}
}
