/*
 * Destroys its game object a set number of seconds after Start, two by default.
 */
using UnityEngine;

public class TemporaryObject : MonoBehaviour
{
	protected void Start()
	{
		Object.Destroy(base.gameObject, this.life);
	}

	public float life = 2f;
}
