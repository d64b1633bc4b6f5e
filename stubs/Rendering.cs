// Stand-in for the engine (UnityEngine): camera, lights, renderers, meshes, materials and textures as plain state.
namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1 }
}

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;

		/// <summary>The first active, enabled camera named MainCamera, else the first one in the scene.</summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
				{
					if (!c.isActiveAndEnabled) continue;
					if (c.gameObject.name == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}

		public float aspect { get { return (float)Screen.width / Screen.height; } }

		// A pinhole projection from the camera's pose: pixel (0,0) is the bottom left corner.
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float x = (2f * pos.x / Screen.width - 1f) * tan * aspect;
			float y = (2f * pos.y / Screen.height - 1f) * tan;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
		}
	}

	public enum LightShadows { None = 0, Hard = 1 }

	public class Light : Behaviour
	{
		public float intensity = 1f;
		public LightShadows shadows = LightShadows.None;
	}

	public class Texture : Object { }

	public class Sprite : Object { }

	public class Mesh : Object { }

	public class Material : Object
	{
		public Texture mainTexture;
		internal Renderer owner;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
		public Material sharedMaterial;
		/// <summary>The renderer's own copy of its shared material, made on first use (also in a clone).</summary>
		public Material material
		{
			get
			{
				if (sharedMaterial == null || sharedMaterial.owner != this)
				{
					sharedMaterial = sharedMaterial == null ? new Material() : (Material)sharedMaterial.ShallowCopy();
					sharedMaterial.owner = this;
				}
				return sharedMaterial;
			}
			set { sharedMaterial = value; }
		}
		/// <summary>Plain: seen while enabled on an active object (no camera culling).</summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		public Mesh sharedMesh;
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}
}
