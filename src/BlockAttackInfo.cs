/*
 * Plain data holder for a block position and two damage values, one starting at zero.
 */
using UnityEngine;


public class BlockAttackInfo
{
	public Vector3i hitPosition;
	public float damagePerHit;
	public float damage = 0f;
}
