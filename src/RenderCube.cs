using UnityEngine;

/// <summary>
/// Draws its object as a unit box around the object's position, faces turned inward so that it is
/// seen from within: the level's border box, which WorldGameObject scales to the world's bounds.
/// </summary>
public class RenderCube : MonoBehaviour
{
	protected void Awake()
	{
		Mesh mesh = new Mesh();
		Vector3[] vertices = new Vector3[8];
		for (int i = 0; i < 8; i++)
			vertices[i] = new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f);
		mesh.vertices = vertices;
		// Two triangles per side, wound to face the inside.
		mesh.triangles = new int[]
		{
			0, 1, 3, 0, 3, 2,  4, 6, 7, 4, 7, 5,
			0, 4, 5, 0, 5, 1,  2, 3, 7, 2, 7, 6,
			0, 2, 6, 0, 6, 4,  1, 5, 7, 1, 7, 3
		};
		mesh.RecalculateNormals();
		MeshFilter meshFilter = GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>();
		meshFilter.sharedMesh = mesh;
	}
}
