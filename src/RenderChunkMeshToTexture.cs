/*
 * Renders a block or item preview offscreen into a texture. The constructor builds a camera, a
 * directional light and a parent object holding one mesh child per atlas layer below SpareIndex,
 * all on layer BitIndexC, the only layer the camera draws. It also gives the transparent and water
 * layers the opaque layer's shader, saving the originals. RenderBlock fills per-layer MeshBuilders
 * through the shape's renderFull and draws them; RenderItem only places the camera and light. In
 * the editor, results go into the target texture with background pixels made transparent. Cleanup
 * restores the shared shaders and destroys the objects.
 */
using System;
using UnityEngine;

public class RenderChunkMeshToTexture
{
	public RenderChunkMeshToTexture(int _texW, int _texH)
	{
		this.texW = _texW;
		this.texH = _texH;
		this.renderCameraObject = new GameObject("RenderCamera");
		this.renderCameraObject.AddComponent<Camera>();
		this.renderCameraObject.GetComponent<Camera>().clearFlags = CameraClearFlags.Color;
		this.renderCameraObject.GetComponent<Camera>().backgroundColor = RenderChunkMeshToTexture.colorBackground;
		this.renderCameraObject.GetComponent<Camera>().depth = -1.0f;
		// Objects not on this layer are left out of the preview.
		this.renderCameraObject.GetComponent<Camera>().cullingMask = 1 << GameConstants.BitIndexC;
		this.rotationRenderMesh = new GameObject("RenderMesh");
		this.rotationRenderMesh.layer = GameConstants.BitIndexC;
		this.renderLightObject = new GameObject("RenderLight");
		this.renderLightObject.layer = GameConstants.BitIndexC;
		this.renderLightObject.AddComponent<Light>();
		this.renderLightObject.GetComponent<Light>().intensity = 0.6f;
		this.renderLightObject.GetComponent<Light>().type = LightType.Directional;
		this.renderLightObject.transform.position = new Vector3(7f, 2f, 0f);
		this.renderLightObject.transform.localEulerAngles = new Vector3(45f, -90f, 0f);
		// Atlas materials are shared, so their shaders are saved here before being overwritten;
		// Cleanup puts them back from this array.
		this.shaderOriginal = new Shader[AtlasRegistry.Layers.Length];
		for (int i = 0; i < this.shaderOriginal.Length; i++)
		{
			this.shaderOriginal[i] = AtlasRegistry.Layers[i].Material.shader;
		}
		// Until Cleanup, transparent and water geometry draws with the opaque shader.
		AtlasRegistry.Layers[AtlasRegistry.TransparentIndex].Material.shader = AtlasRegistry.Layers[AtlasRegistry.OpaqueIndex].Material.shader;
		AtlasRegistry.Layers[AtlasRegistry.WaterIndex].Material.shader = AtlasRegistry.Layers[AtlasRegistry.OpaqueIndex].Material.shader;
		// Only layers 0 to SpareIndex-1 get a mesh object and builder.
		this.ListMeshFilterMesh = new MeshFilter[AtlasRegistry.SpareIndex];
		this.ListMeshRendererMesh = new MeshRenderer[AtlasRegistry.SpareIndex];
		this.chunkMesh = new MeshBuilder[AtlasRegistry.SpareIndex];
		for (int j = 0; j < AtlasRegistry.SpareIndex; j++)
		{
			GameObject gameObject = new GameObject("Mesh" + j);
			gameObject.layer = GameConstants.BitIndexC;
			gameObject.transform.parent = this.rotationRenderMesh.transform;
			gameObject.transform.localEulerAngles = Vector3.zero;
			MeshBuilder.AddIndividualMeshRenderer(AtlasRegistry.Layers[j], gameObject, string.Empty, true, out this.ListMeshFilterMesh[j], out this.ListMeshRendererMesh[j]);
			this.chunkMesh[j] = new MeshBuilder();
		}
		// Depth 0 creates the render texture without a depth buffer.
		this.renderTexture = new RenderTexture(this.texW, this.texH, 0);
		this.renderTexture.Create();
	}
	public void RenderBlock(BlockValue _blockValue, Texture2D _targetTexture)
	{
		// The mesh root is active only during this call and is switched off at the end, so
		// RenderItem does not draw leftover block geometry.
		this.rotationRenderMesh.SetActive(true);
		this.renderCameraObject.GetComponent<Camera>().fieldOfView = 37f;
		this.renderCameraObject.transform.position = new Vector3(1.5f, 3f, -1.5f);
		// Aims at the block centre: (-0.5,1,-0.5) plus (0.5,0.5,0.5) gives (0,1.5,0).
		this.renderCameraObject.transform.LookAt(RenderChunkMeshToTexture.templatePosition + Vector3.one / 2f);
		for (int i = 0; i < AtlasRegistry.SpareIndex; i++)
		{
			// Clears the previous preview's geometry so meshes don't accumulate between calls.
			this.chunkMesh[i].ConditionalClear();
		}
		BlockShape block = Block.Blocks[(int)_blockValue.type].Shape;
		this.rotationRenderMesh.transform.localRotation = block.GetPreviewRotation();
		this.rotationRenderMesh.transform.position = block.GetPreviewPosition();
		this.rotationRenderMesh.transform.localScale = Vector3.one;
		// DropScale scales uniformly and lowers the mesh by half the scale; for example, 0.5 gives
		// scale 0.5 and a 0.25 drop.
		if (Block.Blocks[(int)_blockValue.type].Properties.Values.ContainsKey("DropScale"))
		{
			float num = GameUtils.ParseFloat(Block.Blocks[(int)_blockValue.type].Properties.Values["DropScale"]);
			this.rotationRenderMesh.transform.localScale = new Vector3(num, num, num);
			this.rotationRenderMesh.transform.position -= new Vector3(0f, 0.5f * num, 0f);
		}
		// Full sun and block light in all seven slots lights the preview evenly; block access is
		// passed as null.
		LightingAround lightingAround_Top = new LightingAround(15, 15, 0);
		block.renderFull(_blockValue, RenderChunkMeshToTexture.templatePosition, null, lightingAround_Top, this.chunkMesh);
		for (int i = 0; i < AtlasRegistry.SpareIndex; i++)
		{
			// In the editor the shared mesh is filled, created if missing; at runtime .mesh is
			// used, which Unity instantiates per filter.
			if (Application.isEditor)
			{
				if (this.ListMeshFilterMesh[i].sharedMesh == null)
				{
					this.ListMeshFilterMesh[i].sharedMesh = new Mesh();
				}
				this.chunkMesh[i].FillMesh(this.ListMeshFilterMesh[i].sharedMesh, this.ListMeshFilterMesh[i]);
			}
			else
			{
				this.chunkMesh[i].FillMesh(this.ListMeshFilterMesh[i].mesh, this.ListMeshFilterMesh[i]);
			}
		}
		this.renderCameraObject.GetComponent<Camera>().targetTexture = this.renderTexture;
		this.renderCameraObject.GetComponent<Camera>().Render();
		// ReadPixels reads from the active render texture, which stays active until Cleanup.
		RenderTexture.active = this.renderTexture;
		// Outside the editor, _targetTexture is not written here.
		if (Application.isEditor)
		{
			RenderChunkMeshToTexture.UseRenderResultAndSetAlphaChannel(_targetTexture, this.renderTexture.width, this.renderTexture.height);
		}
		this.rotationRenderMesh.SetActive(false);
	}
	public void RenderItem(int _zoom, Texture2D _targetTexture, Transform _cameraPosition, Transform _cameraTarget, bool _reparentCamera)
	{
		if (_cameraPosition != null)
		{
			this.renderCameraObject.GetComponent<Camera>().fieldOfView = 34f;
			// This rotates the caller's transform itself by 180° about its up axis, so two calls
			// on the same transform cancel out.
			_cameraPosition.localRotation = Quaternion.AngleAxis(180f, _cameraPosition.up) * _cameraPosition.localRotation;
			this.renderCameraObject.transform.parent = _cameraPosition;
			this.renderCameraObject.transform.localPosition = Vector3.zero;
			this.renderCameraObject.transform.localEulerAngles = Vector3.zero;
			this.renderCameraObject.GetComponent<Camera>().nearClipPlane = 0.01f;
			// The light sits at the camera and looks the same way, brighter than the default 0.6.
			this.renderLightObject.transform.position = this.renderCameraObject.transform.position;
			this.renderLightObject.transform.eulerAngles = this.renderCameraObject.transform.eulerAngles;
			this.renderLightObject.GetComponent<Light>().intensity = 0.9f;
		}
		else
		{
			// A higher zoom narrows the view; for example, zoom 5 gives 30°.
			this.renderCameraObject.GetComponent<Camera>().fieldOfView = (float)(35 - _zoom);
			this.renderCameraObject.transform.parent = null;
			this.renderCameraObject.transform.position = new Vector3(0f, 3f, 0f);
			this.renderCameraObject.transform.LookAt(new Vector3(0f, 0f, 0f));
			// Keeps the downward pitch from LookAt and sets the yaw to -45°.
			this.renderCameraObject.transform.eulerAngles = new Vector3(this.renderCameraObject.transform.eulerAngles.x, -45f, this.renderCameraObject.transform.eulerAngles.z);
			this.renderLightObject.transform.position = new Vector3(7f, 2f, 0f);
			this.renderLightObject.transform.localEulerAngles = new Vector3(45f, -90f, 0f);
			this.renderLightObject.GetComponent<Light>().intensity = 0.6f;
			this.renderLightObject.transform.position = new Vector3(7f, 2f, 0f);
			this.renderLightObject.transform.localEulerAngles = new Vector3(45f, -90f, 0f);
		}
		this.renderCameraObject.GetComponent<Camera>().targetTexture = this.renderTexture;
		this.renderCameraObject.GetComponent<Camera>().Render();
		RenderTexture.active = this.renderTexture;
		if (Application.isEditor)
		{
			RenderChunkMeshToTexture.UseRenderResultAndSetAlphaChannel(_targetTexture, this.renderTexture.width, this.renderTexture.height);
		}
		// Without reparenting, the camera stays under _cameraPosition and follows it until a later
		// call resets the parent.
		if (_reparentCamera)
		{
			this.renderCameraObject.transform.parent = null;
		}
	}
	public void Cleanup()
	{
		for (int i = 0; i < this.shaderOriginal.Length; i++)
		{
			AtlasRegistry.Layers[i].Material.shader = this.shaderOriginal[i];
		}
		// Clears the render targets so the texture can be destroyed.
		this.renderCameraObject.GetComponent<Camera>().targetTexture = null;
		RenderTexture.active = null;
		// Destroy is deferred and not allowed in edit mode, so the editor uses DestroyImmediate;
		// the instance is unusable afterwards.
		if (!Application.isEditor)
		{
			UnityEngine.Object.Destroy(this.renderCameraObject);
			UnityEngine.Object.Destroy(this.rotationRenderMesh);
			UnityEngine.Object.Destroy(this.renderTexture);
			UnityEngine.Object.Destroy(this.renderLightObject);
		}
		else
		{
			UnityEngine.Object.DestroyImmediate(this.renderCameraObject);
			UnityEngine.Object.DestroyImmediate(this.rotationRenderMesh);
			UnityEngine.Object.DestroyImmediate(this.renderTexture);
			UnityEngine.Object.DestroyImmediate(this.renderLightObject);
		}
	}
	public static void UseRenderResultAndSetAlphaChannel(Texture2D _resultTexture, int _w, int _h)
	{
		Rect rect = new Rect(0f, 0f, (float)_w, (float)_h);
		// Copies the active render texture's w×h region to the texture origin and recalculates
		// mipmaps.
		_resultTexture.ReadPixels(rect, 0, 0, true);
		Color[] pixels = _resultTexture.GetPixels();
		for (int i = 0; i < pixels.Length; i++)
		{
			// The test compares RGB exactly and ignores alpha, so any rendered pixel whose colour
			// equals the background also becomes transparent.
			if (pixels[i].r != RenderChunkMeshToTexture.colorBackground.r || pixels[i].g != RenderChunkMeshToTexture.colorBackground.g || pixels[i].b != RenderChunkMeshToTexture.colorBackground.b)
			{
				pixels[i].a = 1f;
			}
			else
			{
				pixels[i].a = 0f;
			}
		}
		_resultTexture.SetPixels(pixels);
		// Apply uploads the edited pixels to the GPU.
		_resultTexture.Apply();
	}
	/// <summary>
	/// The camera takes this colour only in the constructor; later changes affect the alpha test
	/// alone.
	/// </summary>
	public static Color colorBackground = new Color(0f, 0f, 0f, 0f);
	private MeshFilter[] ListMeshFilterMesh;
	private MeshRenderer[] ListMeshRendererMesh;
	private MeshBuilder[] chunkMesh;
	private GameObject renderCameraObject;
	private GameObject rotationRenderMesh;
	private GameObject renderLightObject;
	private int texW;
	private int texH;
	private RenderTexture renderTexture;
	private Shader[] shaderOriginal;
	/// <summary>
	/// The block is built at this corner, so its unit cube spans x and z from -0.5 to 0.5, centred
	/// on the origin.
	/// </summary>
	private static Vector3 templatePosition = new Vector3(-0.5f, 1f, -0.5f);
}
