/*
 * Searches a Transform hierarchy depth-first, pre-order, for the first node whose name matches
 * exactly, including the start node itself, and returns null when none matches.
 */
using UnityEngine;

public static class Extensions
{
	public static Transform FindInChilds(this Transform target, string name)
	{
		if (target.name == name)
		{
			return target;
		}
		for (int i = 0; i < target.childCount; i++)
		{
			Transform transform = target.GetChild(i).FindInChilds(name);
			if (transform != null)
			{
				return transform;
			}
		}
		return null;
	}
}
