/*
 * Resizes the crawler's box collider to a low 0.4-unit cube centred 0.4 up before base Awake runs,
 * then hides the blob shadow child if it exists.
 */
using UnityEngine;

public class EntityZombieCrawl : EntityZombie
{
	public EntityZombieCrawl()
	{
	}

	protected override void Awake()
	{
		BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
		if (boxCollider)
		{
			boxCollider.center = new Vector3(0f, 0.4f, 0f);
			boxCollider.size = new Vector3(0.4f, 0.4f, 0.4f);
		}
		base.Awake();
		Transform transform = base.transform.Find("Graphics/BlobShadowProjector");
		if (transform)
		{
			transform.gameObject.SetActive(false);
		}
	}
}
