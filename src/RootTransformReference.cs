/*
 * At Start, if RootTransform is unset, it becomes the nearest ancestor, searching upward from the
 * parent, that has an Entity component; if none has one, it stays null.
 */
using UnityEngine;

public class RootTransformReference : MonoBehaviour
{
	public Transform RootTransform;

	public RootTransformReference()
		: base()
	{
	}

	protected void Start()
	{
		if (RootTransform == null)
		{
			FindRoot(base.transform.parent);
		}
	}

	private void FindRoot(Transform _transform)
	{
		if (_transform.GetComponent<Entity>() != null)
		{
			RootTransform = _transform;
		}
		else if (_transform.parent != null)
		{
			FindRoot(_transform.parent);
		}
	}
}
