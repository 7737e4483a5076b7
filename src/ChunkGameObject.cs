using UnityEngine;

/// <summary>
/// The scene object that shows a chunk: one child with a mesh filter and renderer per atlas layer,
/// placed at the chunk's origin. The chunk's meshes (built by the regeneration thread) are copied
/// into the children one layer per CreateFromChunkNext, or all at once.
/// </summary>
public class ChunkGameObject : MonoBehaviour
{
	public Chunk chunk;

	public GameObject[] m_MeshesGO;

	private MeshFilter[] meshFilters;

	private int nextLayer;

	protected void Awake()
	{
		int count = AtlasRegistry.Layers.Length;
		m_MeshesGO = new GameObject[count];
		meshFilters = new MeshFilter[count];
		for (int i = 0; i < count; i++)
		{
			MeshRenderer meshRenderer;
			MeshBuilder.AddIndividualMeshRenderer(AtlasRegistry.Layers[i], gameObject, "Mesh" + i, true, out meshFilters[i], out meshRenderer);
			meshFilters[i].sharedMesh = new Mesh();
			m_MeshesGO[i] = meshFilters[i].gameObject;
		}
	}

	public void SetChunk(Chunk _chunk)
	{
		chunk = _chunk;
		if (_chunk == null)
			return;
		gameObject.name = "Chunk_" + _chunk.X + "_" + _chunk.Z;
		transform.position = _chunk.GetWorldPos().ToVector3();
	}

	/// <summary>
	/// Empties the meshes and lets go of the chunk.
	/// </summary>
	public void Cleanup()
	{
		foreach (MeshFilter meshFilter in meshFilters)
			meshFilter.sharedMesh.Clear();
		chunk = null;
	}

	public void CreateFromChunkStart()
	{
		nextLayer = 0;
	}

	/// <summary>
	/// Copies the next layer's mesh; _startIdx.._endIdx are the layers copied, _triangles their
	/// triangles. True while layers remain.
	/// </summary>
	public bool CreateFromChunkNext(out int _startIdx, out int _endIdx, out int _triangles)
	{
		_startIdx = _endIdx = nextLayer;
		_triangles = copyLayer(nextLayer);
		nextLayer++;
		return nextLayer < meshFilters.Length;
	}

	/// <summary>
	/// Copies every layer and returns the number of triangles.
	/// </summary>
	public int CreateFromChunkAll()
	{
		int triangles = 0;
		for (int i = 0; i < meshFilters.Length; i++)
			triangles += copyLayer(i);
		nextLayer = meshFilters.Length;
		return triangles;
	}

	private int copyLayer(int _idx)
	{
		MeshBuilder meshBuilder = chunk.GetMeshes()[_idx];
		meshBuilder.FillMesh(meshFilters[_idx].sharedMesh, meshFilters[_idx]);
		return meshBuilder.Triangles.Count / 3;
	}
}
