/*
 * Holds the scene transforms for sky, sun, moon, clouds, horizon, border box and water, and builds
 * the planes around the playable area. Awake looks up existing scene objects by name and Start
 * finds the GameManager. The Create and SetColliders methods take world sizes to place planes, and
 * WorldEnvironment then moves and colors these transforms. Update periodically switches chunk mesh
 * layers on or off by chunk distance from the local player.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WorldGameObject : MonoBehaviour {
	public Transform prefabWorldPlane;
	public Transform prefabSkyPlane;
	public List<Transform> m_WaterPlanes = new List<Transform>();
	public Material materialWaterPlane;
	public Material materialGroundPlane;
	public Transform m_GroundPlane;
	public Transform m_SkyPlane;
	public Transform m_CloudPlane;
	public Transform m_Horizon;
	public Transform m_SunAndMoonPlane;
	public Transform m_LightSun;
	public Transform m_LightMoon;
	public Transform m_SunAndMoonLight;
	public Transform m_PlaneMoon;
	public Transform m_PlaneSun;
	public Transform m_LevelBorderBox;
	public Chunk chunk;
	private CountdownTimer updateTimer = new CountdownTimer(0.8f);
	private GameManager gameManager;

	protected void Awake() {
		// The names follow the scene hierarchy, and Transform.Find searches only children, so
		// PlaneMoon and PlaneSun must sit under SunAndMoon and both lights under SunAndMoonLight;
		// a missing object makes the .transform access throw.
		this.m_SunAndMoonPlane = GameObject.Find("SunAndMoon").transform;
		this.m_PlaneMoon = this.m_SunAndMoonPlane.Find("PlaneMoon").transform;
		this.m_PlaneSun = this.m_SunAndMoonPlane.Find("PlaneSun").transform;
		this.m_SunAndMoonLight = GameObject.Find("SunAndMoonLight").transform;
		this.m_LightSun = this.m_SunAndMoonLight.Find("LightSun").transform;
		this.m_LightMoon = this.m_SunAndMoonLight.Find("LightMoon").transform;
		this.m_CloudPlane = GameObject.Find("Sky" + "/" + "Clouds").transform;
		this.m_Horizon = GameObject.Find("Sky" + "/" + "Horizon").transform;
		this.m_LevelBorderBox = GameObject.Find("BorderCube").transform;
	}

	protected void Start() {
		this.gameManager = (GameManager)UnityEngine.Object.FindObjectOfType(typeof(GameManager));
	}

	public void CreateLevelBorderBox(World _world) {
		RenderCube renderCube = this.m_LevelBorderBox.GetComponent<RenderCube>();
		// Skipped when no RenderCube is attached or both chunk bounds are zero. Each side is the
		// inclusive chunk count times the chunk block dimension, so chunks -2..1 count as 4; the
		// 2D y of a chunk position is the world z axis.
		if (renderCube != null && (_world.ChunkMinPos != Vector2i.zero || _world.ChunkMaxPos != Vector2i.zero)) {
			float xSize = (float)(_world.ChunkMaxPos.x - _world.ChunkMinPos.x + 1) * WorldAccess.ChunkBlockXDim;
			float ySize = (float)(_world.ChunkMaxPos.y - _world.ChunkMinPos.y + 1) * WorldAccess.ChunkBlockZDim;
			this.m_LevelBorderBox.localScale = new Vector3(xSize - 0.01f, 500f, ySize - 0.01f);
		}
	}

	public void CreateSkyAndGroundPlane(float _size) {
		this.m_GroundPlane = UnityEngine.Object.Instantiate(this.prefabWorldPlane, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
		this.m_GroundPlane.name = "PlaneGround";
		this.m_GroundPlane.localScale = new Vector3(_size, 1f, _size);
		// Rotated 180 degrees about x so the sky plane faces down; WorldEnvironment later moves it
		// to height 310 above the player.
		this.m_SkyPlane = UnityEngine.Object.Instantiate(this.prefabSkyPlane, new Vector3(0f, 330f, 0f), Quaternion.identity) as Transform;
		this.m_SkyPlane.name = "PlaneSky";
		this.m_SkyPlane.parent = GameObject.Find("Sky" + "").transform;
		this.m_SkyPlane.localScale = new Vector3(_size, 1f, _size);
		this.m_SkyPlane.eulerAngles = new Vector3(180f, 0f, 0f);
	}

	public void SetColliders(float _worldX, float _worldZ, float _worldXDim, float _worldZDim, float _waterSize, float _bDistance) {
		// Builds four strips of width _waterSize around the world rectangle. West and east span
		// the full z extent plus both corners, while north and south span only the x extent, so
		// each corner is covered once. For a world at 0,0 sized 100 by 100 with water 50, the west
		// strip is centered at x -25, z 50 and sized 50 by 200, and the north strip at x 50, z
		// 125, sized 100 by 50.
		float sizeX = _waterSize;
		float sizeZ = 2f * _waterSize + _worldZDim;
		this.CreateWaterPlane(_worldX - 0.5f * sizeX, _worldZ + _worldZDim / 2f, sizeX / 10f, sizeZ / 10f, sizeX, sizeZ, "WaterPlaneW");
		sizeX = _waterSize;
		sizeZ = 2f * _waterSize + _worldZDim;
		this.CreateWaterPlane(_worldX + _worldXDim + 0.5f * sizeX, _worldZ + _worldZDim / 2f, sizeX / 10f, sizeZ / 10f, sizeX, sizeZ, "WaterPlaneE");
		sizeX = _worldXDim;
		sizeZ = _waterSize;
		this.CreateWaterPlane(_worldX + _worldXDim / 2f, _worldZ + _worldZDim + _waterSize / 2f, sizeX / 10f, sizeZ / 10f, sizeX, sizeZ, "WaterPlaneN");
		sizeX = _worldXDim;
		sizeZ = _waterSize;
		this.CreateWaterPlane(_worldX + _worldXDim / 2f, _worldZ - _waterSize / 2f, sizeX / 10f, sizeZ / 10f, sizeX, sizeZ, "WaterPlaneS");
	}

	private void CreateWaterPlane(float _x, float _z, float _scaleX, float _scaleZ, float _textureScaleX, float _textureScaleZ, string _name) {
		Transform transform = GameObject.Find("BorderPlanes").transform;
		Transform transform2 = UnityEngine.Object.Instantiate(this.prefabWorldPlane, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
		// Callers pass the mesh scale as one tenth of the strip size and the texture tiling as the
		// full size.
		transform2.localScale = new Vector3(_scaleX, 1f, _scaleZ);
		transform2.position = new Vector3(_x, WorldAccess.WaterLevel, _z);
		transform2.renderer.material = this.materialWaterPlane;
		transform2.renderer.material.mainTextureScale = new Vector2(_textureScaleX, _textureScaleZ);
		transform2.name = _name;
		// Only the water plane gets a MeshCollider and is tracked in m_WaterPlanes for
		// WorldEnvironment to recolor; the ground copy 12 units below gets neither.
		transform2.gameObject.AddComponent<MeshCollider>();
		transform2.parent = transform;
		this.m_WaterPlanes.Add(transform2);
		Transform transform3 = UnityEngine.Object.Instantiate(this.prefabWorldPlane, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
		transform3.localScale = new Vector3(_scaleX, 1f, _scaleZ);
		transform3.position = new Vector3(_x, (float)(WorldAccess.WaterLevel - 12), _z);
		transform3.renderer.material = this.materialGroundPlane;
		transform3.renderer.material.mainTextureScale = new Vector2(_textureScaleX, _textureScaleZ);
		transform3.name = _name + "Ground";
		transform3.parent = transform;
	}

	private void SetBoxBounds(Transform _target, Vector3 _min, Vector3 _size) {
		// Centers the target on the box and scales it to the size, which matches the box only for
		// a mesh one unit across.
		_target.position = new Vector3(_min.x + _size.x / 2f, _min.y + _size.y / 2f, _min.z + _size.z / 2f);
		_target.localScale = new Vector3(_size.x, _size.y, _size.z);
	}

	protected void Update() {
		// gameManager is set in Start; nothing runs without a local player and a chunk manager,
		// and the work then repeats only when the 0.8 interval timer runs out.
		if (this.gameManager.sessionState.localPlayer == null) {
			return;
		}
		if (this.gameManager.m_ChunkManager == null) {
			return;
		}
		if (!this.updateTimer.HasPassed()) {
			return;
		}
		this.updateTimer.Restart();
		int playerChunkX = (int)this.gameManager.sessionState.localPlayer.position.x >> WorldAccess.ChunkBlockXPow;
		int playerChunkZ = (int)this.gameManager.sessionState.localPlayer.position.z >> WorldAccess.ChunkBlockZPow;
		foreach (ChunkGameObject chunkGameObject in this.gameManager.m_ChunkManager.GetDisplayedGameObjects()) {
			int distSq = (playerChunkX - chunkGameObject.chunk.X) * (playerChunkX - chunkGameObject.chunk.X) + (playerChunkZ - chunkGameObject.chunk.Z) * (playerChunkZ - chunkGameObject.chunk.Z);
			// The squared chunk distance picks layers: below 25 (under 5 chunks) shows transparent
			// meshes, below 49 grass and decals, below 64 alpha-cut meshes and models. A chunk 6
			// away along x only gives 36, so transparent meshes are off and the other layers on.
			bool bNear = distSq < 25;
			bool bMiddle = distSq < 49;
			bool bFar = distSq < 64;
			if (chunkGameObject.m_MeshesGO[AtlasRegistry.TransparentIndex].activeSelf != bNear) {
				chunkGameObject.m_MeshesGO[AtlasRegistry.TransparentIndex].SetActive(bNear);
			}
			if (chunkGameObject.m_MeshesGO[AtlasRegistry.GrassIndex].activeSelf != bMiddle) {
				chunkGameObject.m_MeshesGO[AtlasRegistry.GrassIndex].SetActive(bMiddle);
			}
			if (chunkGameObject.m_MeshesGO[AtlasRegistry.DecalsIndex].activeSelf != bMiddle) {
				chunkGameObject.m_MeshesGO[AtlasRegistry.DecalsIndex].SetActive(bMiddle);
			}
			if (chunkGameObject.m_MeshesGO[AtlasRegistry.AlphaCutIndex].activeSelf != bFar) {
				chunkGameObject.m_MeshesGO[AtlasRegistry.AlphaCutIndex].SetActive(bFar);
			}
			if (chunkGameObject.m_MeshesGO[AtlasRegistry.ModelsIndex].activeSelf != bFar) {
				chunkGameObject.m_MeshesGO[AtlasRegistry.ModelsIndex].SetActive(bFar);
			}
		}
	}
}
