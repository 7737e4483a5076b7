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
	/// On the press the block goes into the cell before the focused face, turned by its placement
	/// rule (or the rotation the player picked), where the block may stand; one leaves the stack.
	/// </summary>
	public override void ExecuteUseAction(ItemInventoryData _data, bool _bReleased)
	{
		Entity2 player = _data.holdingEntity;
		if (_bReleased || !_data.hitInfo.hit)
		{
			return;
		}
		Vector3i pos = _data.hitInfo.blockPosOutside;
		BlockValue bv = _data.itemStack.itemValue.ToBlockValue();
		Block block = Block.Blocks[bv.type];
		bv = ChangeRotation(_data, block.RenderInfo.OnBlockPlaced(bv, player.GetPosition(), pos.ToVector3(), _data.hitInfo.blockFace));
		if (!block.CanPlaceAt(player.world, pos, _data.hitInfo.blockFace, bv))
		{
			return;
		}
		player.world.SetBlockRPC(pos, block.UpdateBlockValue(player.world, pos, bv, player));
		ItemStack stack = player.inventory.holdingItemStack;
		stack.count--;
		player.inventory.SetSlot(player.inventory.holdingItemIdx, (stack.count > 0) ? stack : ItemStack.Empty);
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
