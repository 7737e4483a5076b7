// Stand-in for the engine's rendering components: renderers, mesh filter, camera, light and fog settings hold their data; nothing is drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A renderer holds only one material: material and materials return the shared one rather than
	/// Unity's per-renderer copies, and setting an array keeps only its first entry.
	/// </summary>
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		public Material[] sharedMaterials
		{
			get { return sharedMaterial == null ? new Material[0] : new[] { sharedMaterial }; }
			set { sharedMaterial = value != null && value.Length > 0 ? value[0] : null; }
		}
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public bool castShadows { get; set; } = true;
		public bool receiveShadows { get; set; } = true;
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
	}

	public sealed class MeshFilter : Component
	{
		bool ownMesh;
		public Mesh sharedMesh { get; set; }

		// The filter's own copy of the shared mesh, made on first use.
		public Mesh mesh
		{
			get
			{
				if (!ownMesh) { sharedMesh = sharedMesh == null ? new Mesh() : (Mesh)Instantiate(sharedMesh); ownMesh = true; }
				return sharedMesh;
			}
			set { sharedMesh = value; ownMesh = true; }
		}
	}

	public sealed class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; }
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public RenderTexture targetTexture { get; set; }

		// The first active camera tagged MainCamera, else the first active camera.
		public static Camera main
		{
			get
			{
				Camera[] all = (Camera[])FindObjectsOfType(typeof(Camera));
				// With no enabled camera tagged MainCamera, this falls back to any enabled camera,
				// where Unity returns null.
				return Array.Find(all, c => c.enabled && c.CompareTag("MainCamera")) ?? Array.Find(all, c => c.enabled);
			}
		}

		public void Render() { }

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformPoint(position);
			float half = (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0) * p.z;
			float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
			return new Vector3((p.x / (half * w / h) * 0.5f + 0.5f) * w, (p.y / half * 0.5f + 0.5f) * h, p.z);
		}
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public int cullingMask { get; set; } = -1;
		public float range { get; set; } = 10f;
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

	public static class RenderSettings
	{
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; } = 300f;
	}
}
