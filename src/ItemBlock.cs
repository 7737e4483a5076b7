using UnityEngine;

/// <summary>
/// The item of a placeable block.
/// </summary>
public class ItemBlock : ItemClass
{
	public ItemBlock()
	{
	}

	/// <summary>
	/// The block as it will be placed: turned to the rotation the player picked, if any.
	/// </summary>
	public BlockValue ChangeRotation(ItemInventoryData _data, BlockValue _blockValue)
	{
		if (_data.rotation != 0)
		{
			_blockValue.rotation = _data.rotation;
		}
		return _blockValue;
	}

	/// <summary>
	/// A mesh object of the block under _parent (on _go when given), fully lit, centred on its
	/// transform; _displacement, when given, bends the corners as the world's corners are bent.
	/// </summary>
	public static Transform CreateMesh(GameObject _go, World _world, BlockValue _blockValue, Vector3[] _displacement, Vector3 _pos, Transform _parent)
	{
		BlockShape shape = Block.Blocks[_blockValue.type].Shape;
		MeshBuilder[] meshes = new MeshBuilder[AtlasRegistry.SpareIndex];
		for (int i = 0; i < meshes.Length; i++)
		{
			meshes[i] = new MeshBuilder();
		}
		Vector3[] offsets = (_displacement != null) ? (Vector3[])_displacement.Clone() : null;
		shape.renderFull(_blockValue, new Vector3(-0.5f, -0.5f, -0.5f), offsets, new LightingAround(15, 15, 0), meshes);
		if (_go == null)
		{
			_go = new GameObject("Block_" + _blockValue.type);
		}
		_go.transform.parent = _parent;
		_go.transform.position = _pos;
		MeshFilter meshFilter;
		MeshRenderer meshRenderer;
		MeshBuilder.AddIndividualMeshRenderer(AtlasRegistry.Layers[shape.MeshIndex], _go, string.Empty, false, out meshFilter, out meshRenderer);
		meshRenderer.material = new Material(meshRenderer.sharedMaterial);
		meshes[shape.MeshIndex].FillMesh(meshFilter.mesh, meshFilter);
		return _go.transform;
	}
}
