// Part of the plain stand-in for the Unity engine: renderers, materials, textures, meshes, lights, cameras, particles and colliders (they hold values and draw nothing).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	/// <summary>
	/// This can be built with no arguments here, while Unity's Texture2D constructors need a width
	/// and a height.
	/// </summary>
	public class Texture2D : Texture
	{
	}

	public class Shader : Object
	{
		internal static readonly Dictionary<string, Texture> _globalTextures = new Dictionary<string, Texture>();

		public static void SetGlobalTexture(string propertyName, Texture tex) { _globalTextures[propertyName] = tex; }
	}

	/// <summary>
	/// This has a constructor with no arguments, which the material getter below uses for its
	/// default material, while Unity's Material has to be built from a shader or from another
	/// material.
	/// </summary>
	public class Material : Object
	{
		[SerializeField]
		Color _color = Color.white;
		[SerializeField]
		Texture _mainTexture;
		[SerializeField]
		int _renderQueue = -1;
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public Texture mainTexture
		{
			get { return _mainTexture; }
			set { _mainTexture = value; }
		}

		public int renderQueue
		{
			get { return _renderQueue; }
			set { _renderQueue = value; }
		}

		public void SetTexture(string propertyName, Texture texture)
		{
			if (propertyName == "_MainTex")
				_mainTexture = texture;
			else
				_textures[propertyName] = texture;
		}
	}

	public class Renderer : Component
	{
		#region Fields
		[SerializeField]
		bool _enabled = true;
		[SerializeField]
		Material[] _materials = new Material[0];
		bool _instanced;
		#endregion

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}

		/// <summary>
		/// This renderer's own copy of its first material, made on first use, as the engine does; a renderer
		/// with no material gets a new default one.
		/// </summary>
		public Material material
		{
			get
			{
				MakeInstances();
				if (_materials.Length == 0 || _materials[0] == null)
					material = new Material { name = "Default-Material (Instance)" };
				return _materials[0];
			}
			set
			{
				MakeInstances();
				if (_materials.Length == 0)
					_materials = new Material[1];
				_materials[0] = value;
			}
		}

		public Material[] materials
		{
			get
			{
				MakeInstances();
				return (Material[])_materials.Clone();
			}
			set
			{
				_materials = (Material[])value.Clone();
				_instanced = true;
			}
		}

		void MakeInstances()
		{
			if (_instanced)
				return;
			_instanced = true;
			_materials = _materials.Select(m => m == null ? null : Instantiate(m)).ToArray();
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int vertexCount { get { return vertices.Length; } }
	}

	public class MeshFilter : Component
	{
		[SerializeField]
		Mesh _mesh;

		public Mesh mesh
		{
			get { return _mesh; }
			set { _mesh = value; }
		}
	}

	public class Light : Behaviour
	{
		[SerializeField]
		Color _color = Color.white;
		[SerializeField]
		float _intensity = 1f;

		public Color color
		{
			get { return _color; }
			set { _color = value; }
		}

		public float intensity
		{
			get { return _intensity; }
			set { _intensity = value; }
		}
	}

	public class Camera : Behaviour
	{
		[SerializeField]
		float _fieldOfView = 60f;

		/// <summary>The first enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				return EngineHost._sceneObjects.Where(go => go.tag == "MainCamera" && go.activeInHierarchy)
					.SelectMany(go => go._components.OfType<Camera>()).FirstOrDefault(c => c.enabled);
			}
		}

		public static Camera mainCamera { get { return main; } }

		public float fieldOfView
		{
			get { return _fieldOfView; }
			set { _fieldOfView = value; }
		}

		/// <summary>Perspective projection over the whole screen; z is the distance along the view direction.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float tan = (float)System.Math.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
			if (view.z == 0f)
				return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
			return new Vector3((view.x / (view.z * tan * aspect) + 1f) * 0.5f * Screen.width, (view.y / (view.z * tan) + 1f) * 0.5f * Screen.height, view.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float tan = (float)System.Math.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;
			var view = new Vector3((position.x / Screen.width * 2f - 1f) * tan * aspect * position.z, (position.y / Screen.height * 2f - 1f) * tan * position.z, position.z);
			return transform.position + transform.rotation * view;
		}
	}

	public class ParticleEmitter : Component
	{
		/// <summary>Nothing is drawn, so there are no particles to emit.</summary>
		public void Emit()
		{
		}
	}

	public class Collider : Component
	{
		[SerializeField]
		bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		Vector3 _center;
		[SerializeField]
		Vector3 _size = Vector3.one;

		public Vector3 center
		{
			get { return _center; }
			set { _center = value; }
		}

		public Vector3 size
		{
			get { return _size; }
			set { _size = value; }
		}
	}

	public struct RaycastHit
	{
		/// <summary>
		/// The collider can be set here, while Unity's RaycastHit.collider can only be read.
		/// </summary>
		public Collider collider { get; set; }
	}

	public static class RenderSettings
	{
		public static Material skybox { get; set; }
	}
}
