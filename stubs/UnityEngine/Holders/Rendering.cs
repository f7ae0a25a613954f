// Stand-in for the Unity engine's rendering (renderers, sprites, materials, meshes) as plain data holders: nothing is drawn.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Renderer : Component
	{
		static readonly List<string> sortingLayers = new List<string> { "Default" };
		Material[] _materials = new Material[0];
		bool _ownMaterials;

		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		// Layer ids number the layer names in the order they are first seen; 0 is "Default".
		public int sortingLayerID
		{
			get { int i = sortingLayers.IndexOf(sortingLayerName); if (i < 0) { i = sortingLayers.Count; sortingLayers.Add(sortingLayerName); } return i; }
			set => sortingLayerName = value >= 0 && value < sortingLayers.Count ? sortingLayers[value] : "Default";
		}

		public Material sharedMaterial { get => _materials.Length > 0 ? _materials[0] : null; set => SetFirst(value); }
		public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set { _materials = (Material[])value.Clone(); _ownMaterials = false; } }
		// As in Unity, reading material(s) first gives this renderer its own copies of the shared materials.
		public Material material { get { OwnMaterials(); return sharedMaterial; } set => SetFirst(value); }
		public Material[] materials { get { OwnMaterials(); return sharedMaterials; } set => sharedMaterials = value; }

		// World-space box around what this renderer shows.
		public Bounds bounds => WorldBounds.Of(transform, localBounds);
		protected virtual Bounds localBounds => default(Bounds);
		// In some enabled camera's view at the last culling (Host.Cull).
		internal bool visible;

		void SetFirst(Material m)
		{
			if (_materials.Length == 0) _materials = new Material[1];
			_materials[0] = m;
			_ownMaterials = false;
		}

		void OwnMaterials()
		{
			if (_ownMaterials) return;
			for (int i = 0; i < _materials.Length; i++) if (_materials[i] != null) _materials[i] = new Material(_materials[i]);
			_ownMaterials = true;
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		protected override Bounds localBounds => sprite != null ? sprite.bounds : default(Bounds);
	}

	public class MeshRenderer : Renderer
	{
		public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
		protected override Bounds localBounds { get { var f = GetComponent<MeshFilter>(); return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : default(Bounds); } }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Bounds bounds { get; private set; }

		// pivot is relative to rect (0..1); bounds are in world units, centred on the pivot.
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
		{
			var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
			var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
			return new Sprite { texture = texture, rect = rect, bounds = new Bounds(center, size) };
		}
	}

	// Shader properties are kept by name; color is "_Color" and mainTexture "_MainTex". Unset colours read as white.
	// A set replaces its dictionary, so copies (new Material(m), Instantiate) never share later changes.
	public class Material : Object
	{
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();
		Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		public Material() { }
		public Material(Material source) { name = source.name; _colors = source._colors; _floats = source._floats; _textures = source._textures; }

		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get { Texture t; return _textures.TryGetValue("_MainTex", out t) ? t : null; } set => SetTexture("_MainTex", value); }

		public Color GetColor(string propertyName) { Color c; return _colors.TryGetValue(propertyName, out c) ? c : Color.white; }
		public void SetColor(string propertyName, Color color) => _colors = new Dictionary<string, Color>(_colors) { [propertyName] = color };
		public void SetFloat(string propertyName, float value) => _floats = new Dictionary<string, float>(_floats) { [propertyName] = value };
		public void SetTexture(string propertyName, Texture texture) => _textures = new Dictionary<string, Texture>(_textures) { [propertyName] = texture };
		// Nothing is drawn, so every pass is ready.
		public bool SetPass(int pass) => true;
	}

	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		Color[] _colors = new Color[0];
		List<int[]> _subMeshes = new List<int[]> { new int[0] };

		public Bounds bounds { get; private set; }
		// Arrays go in and out as copies, as in Unity; new vertices or triangles recalculate the bounds. A set replaces
		// the held array or list, so copies of a mesh never share later changes.
		public Vector3[] vertices { get => Copy(_vertices); set { _vertices = Copy(value); RecalculateBounds(); } }
		public Vector3[] normals { get => Copy(_normals); set => _normals = Copy(value); }
		public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
		public Color[] colors { get => Copy(_colors); set => _colors = Copy(value); }
		public int[] triangles { get => _subMeshes.SelectMany(t => t).ToArray(); set { _subMeshes = new List<int[]> { Copy(value) }; RecalculateBounds(); } }
		public int subMeshCount
		{
			get => _subMeshes.Count;
			set { var l = new List<int[]>(_subMeshes); while (l.Count < value) l.Add(new int[0]); if (value < l.Count) l.RemoveRange(value, l.Count - value); _subMeshes = l; }
		}

		public int[] GetTriangles(int submesh) => Copy(_subMeshes[submesh]);
		public void SetTriangles(int[] triangles, int submesh) { _subMeshes = new List<int[]>(_subMeshes); _subMeshes[submesh] = Copy(triangles); RecalculateBounds(); }

		void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = default(Bounds); return; }
			Vector3 min = _vertices[0], max = min;
			foreach (var v in _vertices)
			{
				min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
				max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
			}
			bounds = new Bounds((min + max) * 0.5f, max - min);
		}

		internal Mesh Instance() => new Mesh { name = name + " Instance", _vertices = _vertices, _normals = _normals, _uv = _uv, _colors = _colors, _subMeshes = _subMeshes, bounds = bounds };

		static T[] Copy<T>(T[] a) => a == null ? new T[0] : (T[])a.Clone();
	}

	public class MeshFilter : Component
	{
		Mesh _mesh;
		bool _ownMesh;

		public Mesh sharedMesh { get => _mesh; set { _mesh = value; _ownMesh = false; } }
		// As in Unity, reading mesh first gives this filter its own copy of the shared mesh (a new empty one if none).
		public Mesh mesh
		{
			get { if (!_ownMesh) { _mesh = _mesh == null ? new Mesh() : _mesh.Instance(); _ownMesh = true; } return _mesh; }
			set { _mesh = value; _ownMesh = true; }
		}
	}

	public class TextMesh : Component
	{
		public string text { get; set; }
	}

	public class Gradient
	{
		GradientColorKey[] _colorKeys = { new GradientColorKey { color = Color.white }, new GradientColorKey { color = Color.white } };
		// The keys go in and out as copies, as in Unity.
		public GradientColorKey[] colorKeys { get => (GradientColorKey[])_colorKeys.Clone(); set => _colorKeys = (GradientColorKey[])value.Clone(); }
	}

	// World-space axis-aligned box around a local box seen through a transform (or any other mapping of its corners).
	static class WorldBounds
	{
		internal static Bounds Of(Transform t, Bounds local) => Of(t, local.center, local.size);
		internal static Bounds Of(Transform t, Vector3 center, Vector3 size) => Of(t.localToWorldMatrix.MultiplyPoint, center, size);

		internal static Bounds Of(System.Func<Vector3, Vector3> map, Vector3 center, Vector3 size)
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < 8; i++)
			{
				var p = map(center + new Vector3(((i & 1) - 0.5f) * size.x, (((i >> 1) & 1) - 0.5f) * size.y, (((i >> 2) & 1) - 0.5f) * size.z));
				min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
				max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}
	}
}

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1 }
}
