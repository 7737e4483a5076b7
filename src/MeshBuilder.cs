using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Collects the geometry of one mesh: vertices with atlas UV, damage UV (uv2), colour, normal and
/// tangent, and triangle indices. Shapes list each face's corners so that the cross product of its
/// first two edges points into the solid; the triangles are stored the other way round, so the
/// front side (clockwise) faces out.
/// </summary>
public class MeshBuilder
{
	/// <summary>
	/// Light factor per side of a block: top and full-bright faces, north, south, east, west, bottom.
	/// </summary>
	public static float lightFactorTop = 1f;

	public static float lightFactorNorth = 0.8f;

	public static float lightFactorSouth = 0.8f;

	public static float lightFactorEast = 0.65f;

	public static float lightFactorWest = 0.65f;

	public static float lightFactorBottom = 0.5f;

	public static Vector3 defaultNormal = Vector3.up;

	public static Vector4 meshTangents = new Vector4(1f, 0f, 0f, -1f);

	public static Vector3 normalNorth = Vector3.forward;

	public static Vector3 normalSouth = Vector3.back;

	public static Vector3 normalEast = Vector3.right;

	public static Vector3 normalWest = Vector3.left;

	public static Vector3 normalBottom = Vector3.down;

	/// <summary>
	/// Texture corners for the three vertices of a triangle, for AddTriangle's UV mode.
	/// </summary>
	public static readonly Vector2[] UvWithoutFlip = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f) };

	public static readonly Vector2[] UvForwardIsRight = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(1f, 1f) };

	public static readonly Vector2[] UvRotate90CCW = new Vector2[] { new Vector2(1f, 0f), new Vector2(1f, 1f), new Vector2(0f, 0f) };

	public static readonly Vector2[] UvRotate90 = new Vector2[] { new Vector2(0f, 1f), new Vector2(0f, 0f), new Vector2(1f, 1f) };

	private static readonly Vector2[] uvApex = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0.5f, 1f) };

	public List<Vector3> Vertices = new List<Vector3>();

	public List<int> Triangles = new List<int>();

	public List<Vector2> Uvs = new List<Vector2>();

	public List<Vector2> Uvs2 = new List<Vector2>();

	public List<Color> Colors = new List<Color>();

	public List<Vector3> Normals = new List<Vector3>();

	public List<Vector4> Tangents = new List<Vector4>();

	private Vector3[] arrVertices;

	private int[] arrTriangles;

	private Vector2[] arrUvs;

	private Vector2[] arrUvs2;

	private Color[] arrColors;

	private Vector3[] arrNormals;

	private Vector4[] arrTangents;

	public MeshBuilder()
	{
	}

	public void ConditionalClear()
	{
		if (Vertices.Count == 0 && Triangles.Count == 0 && arrVertices == null)
		{
			return;
		}
		Vertices.Clear();
		Triangles.Clear();
		Uvs.Clear();
		Uvs2.Clear();
		Colors.Clear();
		Normals.Clear();
		Tangents.Clear();
		arrVertices = null;
	}

	/// <summary>
	/// Finishes a build: takes the lists over into the arrays that FillMesh hands to a mesh. Does
	/// nothing if nothing was added since the last call.
	/// </summary>
	public void CopyListsToArrays()
	{
		if (arrVertices != null && arrVertices.Length == Vertices.Count && arrTriangles.Length == Triangles.Count)
		{
			return;
		}
		arrVertices = Vertices.ToArray();
		arrTriangles = Triangles.ToArray();
		arrUvs = Uvs.ToArray();
		arrUvs2 = Uvs2.ToArray();
		arrColors = Colors.ToArray();
		arrNormals = Normals.ToArray();
		arrTangents = Tangents.ToArray();
	}

	public void FillMesh(Mesh _mesh, MeshFilter _meshFilter)
	{
		CopyListsToArrays();
		_mesh.Clear();
		_mesh.vertices = arrVertices;
		_mesh.uv = arrUvs;
		_mesh.uv2 = arrUvs2;
		_mesh.colors = arrColors;
		_mesh.normals = arrNormals;
		_mesh.tangents = arrTangents;
		_mesh.triangles = arrTriangles;
		_mesh.RecalculateBounds();
		if (_meshFilter != null)
		{
			_meshFilter.sharedMesh = _mesh;
		}
	}

	/// <summary>
	/// Puts a mesh filter and a renderer with the layer's material on _go, or on a new child
	/// named _name.
	/// </summary>
	public static void AddIndividualMeshRenderer(AtlasRegistry _layer, GameObject _go, string _name, bool _bShadows, out MeshFilter _meshFilter, out MeshRenderer _meshRenderer)
	{
		GameObject go = _go;
		if (!string.IsNullOrEmpty(_name))
		{
			go = new GameObject(_name);
			go.transform.parent = _go.transform;
			go.layer = _go.layer;
		}
		go.tag = _layer.MeshTag;
		_meshFilter = go.AddComponent<MeshFilter>();
		_meshRenderer = go.AddComponent<MeshRenderer>();
		_meshRenderer.sharedMaterial = _layer.Material;
		_meshRenderer.castShadows = _bShadows && _layer.CastShadows;
		_meshRenderer.receiveShadows = _bShadows && _layer.ReceiveShadows;
	}

	public virtual void Serialize(BinaryWriter _bw)
	{
		_bw.Write((uint)Vertices.Count);
		for (int i = 0; i < Vertices.Count; i++)
		{
			write(_bw, Vertices[i]);
			write(_bw, Uvs[i]);
			write(_bw, Uvs2[i]);
			_bw.Write(Colors[i].r);
			_bw.Write(Colors[i].g);
			_bw.Write(Colors[i].b);
			_bw.Write(Colors[i].a);
			write(_bw, Normals[i]);
			_bw.Write(Tangents[i].x);
			_bw.Write(Tangents[i].y);
			_bw.Write(Tangents[i].z);
			_bw.Write(Tangents[i].w);
		}
		_bw.Write((uint)Triangles.Count);
		foreach (int t in Triangles)
		{
			_bw.Write(t);
		}
	}

	public virtual void Deserialize(BinaryReader _br)
	{
		ConditionalClear();
		uint count = _br.ReadUInt32();
		for (uint i = 0; i < count; i++)
		{
			Vertices.Add(readV3(_br));
			Uvs.Add(new Vector2(_br.ReadSingle(), _br.ReadSingle()));
			Uvs2.Add(new Vector2(_br.ReadSingle(), _br.ReadSingle()));
			Colors.Add(new Color(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle()));
			Normals.Add(readV3(_br));
			Tangents.Add(new Vector4(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle()));
		}
		count = _br.ReadUInt32();
		for (uint i = 0; i < count; i++)
		{
			Triangles.Add(_br.ReadInt32());
		}
	}

	private static void write(BinaryWriter _bw, Vector3 _v)
	{
		_bw.Write(_v.x);
		_bw.Write(_v.y);
		_bw.Write(_v.z);
	}

	private static void write(BinaryWriter _bw, Vector2 _v)
	{
		_bw.Write(_v.x);
		_bw.Write(_v.y);
	}

	private static Vector3 readV3(BinaryReader _br)
	{
		return new Vector3(_br.ReadSingle(), _br.ReadSingle(), _br.ReadSingle());
	}

	/// <summary>
	/// Triangle with a texture corner and a colour per vertex, the corners placed in _uv.
	/// </summary>
	public void AddTriangle(Vector3 _v0, Vector2 _uv0, Color _c0, Vector3 _v1, Vector2 _uv1, Color _c1, Vector3 _v2, Vector2 _uv2, Color _c2, Rect _uv, Rect _uvDamage)
	{
		addTriangle(_v0, _uv0, _c0, _v1, _uv1, _c1, _v2, _uv2, _c2, _uv, _uvDamage, Vector3.zero);
	}

	public void AddSingleSidedTriangle(Vector3 _v0, Vector2 _uv0, Color _c0, Vector3 _v1, Vector2 _uv1, Color _c1, Vector3 _v2, Vector2 _uv2, Color _c2, Rect _uv, Rect _uvDamage)
	{
		AddTriangle(_v0, _uv0, _c0, _v1, _uv1, _c1, _v2, _uv2, _c2, _uv, _uvDamage);
	}

	/// <summary>
	/// Quad with a texture corner and a colour per vertex.
	/// </summary>
	public void AddQuad(Vector3 _v0, Vector2 _uv0, Color _c0, Vector3 _v1, Vector2 _uv1, Color _c1, Vector3 _v2, Vector2 _uv2, Color _c2, Vector3 _v3, Vector2 _uv3, Color _c3, Rect _uv, Rect _uvDamage)
	{
		addQuad(_v0, _uv0, _c0, _v1, _uv1, _c1, _v2, _uv2, _c2, _v3, _uv3, _c3, _uv, _uvDamage, Vector3.zero, Vector4.zero);
	}

	public void AddSingleSidedQuad(Vector3 _v0, Vector2 _uv0, Color _c0, Vector3 _v1, Vector2 _uv1, Color _c1, Vector3 _v2, Vector2 _uv2, Color _c2, Vector3 _v3, Vector2 _uv3, Color _c3, Rect _uv, Rect _uvDamage)
	{
		AddQuad(_v0, _uv0, _c0, _v1, _uv1, _c1, _v2, _uv2, _c2, _v3, _uv3, _c3, _uv, _uvDamage);
	}

	public void AddTriangle(Vector3 _v0, Color _c0, Vector3 _v1, Color _c1, Vector3 _v2, Color _c2, Rect _uv, Rect _uvDamage)
	{
		AddTriangleWithFlip(_v0, _c0, _v1, _c1, _v2, _c2, _uv, _uvDamage, false);
	}

	public void AddQuad(Vector3 _v0, Color _c0, Vector3 _v1, Color _c1, Vector3 _v2, Color _c2, Rect _uv, Rect _uvDamage, bool _bFlip)
	{
		AddTriangleWithFlip(_v0, _c0, _v1, _c1, _v2, _c2, _uv, _uvDamage, _bFlip);
	}

	/// <summary>
	/// Triangle on a block face: each corner's texture position is its place within the unit face,
	/// read from the two axes the face lies in; _bFlip mirrors it left to right.
	/// </summary>
	public void AddTriangleWithFlip(Vector3 _v0, Color _c0, Vector3 _v1, Color _c1, Vector3 _v2, Color _c2, Rect _uv, Rect _uvDamage, bool _bFlip)
	{
		Vector3 n = faceNormal(_v0, _v1, _v2);
		Vector3 min = Vector3.Min(_v0, Vector3.Min(_v1, _v2));
		min = new Vector3(Mathf.Floor(min.x), Mathf.Floor(min.y), Mathf.Floor(min.z));
		addTriangle(_v0, planarUV(_v0 - min, n, _bFlip), _c0, _v1, planarUV(_v1 - min, n, _bFlip), _c1, _v2, planarUV(_v2 - min, n, _bFlip), _c2, _uv, _uvDamage, n);
	}

	/// <summary>
	/// Quad with the block's texture for _face, lit by _lighting with the side factor it carries.
	/// </summary>
	public void AddQuad(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, BlockFace _face, Lighting _lighting, int _meshIndex)
	{
		Color c = _lighting.ToColor();
		Rect uv = Block.Blocks[_blockValue.type].GetUvRect(_meshIndex, _face, _v0, _blockValue);
		addQuad(_v0, BlockShape.uvZero, c, _v1, BlockShape.uvRightBot, c, _v2, BlockShape.uvOne, c, _v3, BlockShape.uvLeftTop, c, uv, WorldAccess.MapDamageToUVRect(_blockValue), Vector3.zero, Vector4.zero);
	}

	/// <summary>
	/// Quad with the block's texture for _face and one light for all corners; one side only, so
	/// double-sided planes are added twice with the corners reversed.
	/// </summary>
	public void AddFace(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, Vector3 _normal, BlockFace _face, byte _sun, byte _block, int _meshIndex)
	{
		addBlockQuad(_v0, _v1, _v2, _v3, _blockValue, _face, _sun, _block, _meshIndex, _normal, Vector4.zero);
	}

	public void AddQuad(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, Vector3 _normal, BlockFace _face, byte _sun, byte _block, int _meshIndex)
	{
		AddFace(_v0, _v1, _v2, _v3, _blockValue, _normal, _face, _sun, _block, _meshIndex);
	}

	public void AddDoubleSidedTriangle(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, Vector4 _tangent, BlockFace _face, byte _sun, byte _block, int _meshIndex)
	{
		addBlockQuad(_v0, _v1, _v2, _v3, _blockValue, _face, _sun, _block, _meshIndex, Vector3.zero, _tangent);
	}

	/// <summary>
	/// Triangle with the block's texture for _face; the apex (third corner) sits at the top middle
	/// of the texture.
	/// </summary>
	public void AddTriangle(Vector3 _v0, Vector3 _v1, Vector3 _v2, BlockValue _blockValue, Vector3 _normal, BlockFace _face, byte _sun, byte _block)
	{
		addBlockTriangle(_v0, _v1, _v2, _blockValue, uvApex, _face, _sun, _block, _normal);
	}

	/// <summary>
	/// Triangle with the block's texture for _face, its corners placed by one of the Uv* modes.
	/// </summary>
	public void AddTriangle(Vector3 _v0, Vector3 _v1, Vector3 _v2, BlockValue _blockValue, Vector2[] _uvMode, BlockFace _face, byte _sun, byte _block)
	{
		addBlockTriangle(_v0, _v1, _v2, _blockValue, _uvMode, _face, _sun, _block, Vector3.zero);
	}

	/// <summary>
	/// Quad (two triangles) with given texture corners, normal and tangent, one light for all
	/// corners and no damage overlay.
	/// </summary>
	public void AddSimpleTri(Vector3 _v0, Vector2 _uv0, Vector3 _v1, Vector2 _uv1, Vector3 _v2, Vector2 _uv2, Vector3 _v3, Vector2 _uv3, Vector3 _normal, Vector4 _tangent, Rect _uv, byte _sun, byte _block)
	{
		Color c = Lighting.ToColor(_sun, _block, lightFactorTop);
		addQuad(_v0, _uv0, c, _v1, _uv1, c, _v2, _uv2, c, _v3, _uv3, c, _uv, new Rect(0f, 0f, 0f, 0f), _normal, _tangent);
	}

	private void addBlockQuad(Vector3 _v0, Vector3 _v1, Vector3 _v2, Vector3 _v3, BlockValue _blockValue, BlockFace _face, byte _sun, byte _block, int _meshIndex, Vector3 _normal, Vector4 _tangent)
	{
		Color c = Lighting.ToColor(_sun, _block, lightFactorTop);
		Rect uv = Block.Blocks[_blockValue.type].GetUvRect(_meshIndex, _face, _v0, _blockValue);
		addQuad(_v0, BlockShape.uvZero, c, _v1, BlockShape.uvRightBot, c, _v2, BlockShape.uvOne, c, _v3, BlockShape.uvLeftTop, c, uv, WorldAccess.MapDamageToUVRect(_blockValue), _normal, _tangent);
	}

	private void addBlockTriangle(Vector3 _v0, Vector3 _v1, Vector3 _v2, BlockValue _blockValue, Vector2[] _uvs, BlockFace _face, byte _sun, byte _block, Vector3 _normal)
	{
		Color c = Lighting.ToColor(_sun, _block, lightFactorTop);
		addTriangle(_v0, _uvs[0], c, _v1, _uvs[1], c, _v2, _uvs[2], c, WorldAccess.MapBlockToUVRect(_blockValue, _face), WorldAccess.MapDamageToUVRect(_blockValue), _normal);
	}

	private void addTriangle(Vector3 _v0, Vector2 _uv0, Color _c0, Vector3 _v1, Vector2 _uv1, Color _c1, Vector3 _v2, Vector2 _uv2, Color _c2, Rect _uv, Rect _uvDamage, Vector3 _normal)
	{
		if (_normal == Vector3.zero)
		{
			_normal = faceNormal(_v0, _v1, _v2);
		}
		Vector4 tangent = tangentOf(_v0, _v1);
		int i = Vertices.Count;
		addVertex(_v0, _uv0, _c0, _uv, _uvDamage, _normal, tangent);
		addVertex(_v1, _uv1, _c1, _uv, _uvDamage, _normal, tangent);
		addVertex(_v2, _uv2, _c2, _uv, _uvDamage, _normal, tangent);
		Triangles.Add(i);
		Triangles.Add(i + 2);
		Triangles.Add(i + 1);
	}

	private void addQuad(Vector3 _v0, Vector2 _uv0, Color _c0, Vector3 _v1, Vector2 _uv1, Color _c1, Vector3 _v2, Vector2 _uv2, Color _c2, Vector3 _v3, Vector2 _uv3, Color _c3, Rect _uv, Rect _uvDamage, Vector3 _normal, Vector4 _tangent)
	{
		if (_normal == Vector3.zero)
		{
			_normal = faceNormal(_v0, _v1, _v2);
		}
		if (_tangent == Vector4.zero)
		{
			_tangent = tangentOf(_v0, _v1);
		}
		int i = Vertices.Count;
		addVertex(_v0, _uv0, _c0, _uv, _uvDamage, _normal, _tangent);
		addVertex(_v1, _uv1, _c1, _uv, _uvDamage, _normal, _tangent);
		addVertex(_v2, _uv2, _c2, _uv, _uvDamage, _normal, _tangent);
		addVertex(_v3, _uv3, _c3, _uv, _uvDamage, _normal, _tangent);
		Triangles.Add(i);
		Triangles.Add(i + 2);
		Triangles.Add(i + 1);
		Triangles.Add(i);
		Triangles.Add(i + 3);
		Triangles.Add(i + 2);
	}

	private void addVertex(Vector3 _v, Vector2 _corner, Color _c, Rect _uv, Rect _uvDamage, Vector3 _normal, Vector4 _tangent)
	{
		Vertices.Add(_v);
		Uvs.Add(new Vector2(_uv.x + _corner.x * _uv.width, _uv.y + _corner.y * _uv.height));
		Uvs2.Add(new Vector2(_uvDamage.x + _corner.x * _uvDamage.width, _uvDamage.y + _corner.y * _uvDamage.height));
		Colors.Add(_c);
		Normals.Add(_normal);
		Tangents.Add(_tangent);
	}

	/// <summary>
	/// The outward normal: corners are listed with their cross product pointing inward.
	/// </summary>
	private static Vector3 faceNormal(Vector3 _a, Vector3 _b, Vector3 _c)
	{
		return Vector3.Cross(_c - _a, _b - _a).normalized;
	}

	private static Vector4 tangentOf(Vector3 _a, Vector3 _b)
	{
		Vector3 t = (_b - _a).normalized;
		return new Vector4(t.x, t.y, t.z, -1f);
	}

	private static Vector2 planarUV(Vector3 _p, Vector3 _n, bool _bFlip)
	{
		float ax = Mathf.Abs(_n.x);
		float ay = Mathf.Abs(_n.y);
		float az = Mathf.Abs(_n.z);
		Vector2 uv = (ay >= ax && ay >= az) ? new Vector2(_p.x, _p.z) : ((ax >= az) ? new Vector2(_p.z, _p.y) : new Vector2(_p.x, _p.y));
		if (_bFlip)
		{
			uv.x = 1f - uv.x;
		}
		return uv;
	}
}
