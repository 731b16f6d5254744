// Engine stand-in: renderers and mesh filters (plain: values kept, nothing drawn).
namespace UnityEngine
{
	/// <summary>A renderer that keeps its material and enabled flag; nothing is drawn.</summary>
	public class Renderer : Component
	{
		private Material _material;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial { get; set; }

		/// <summary>This renderer's own material: made from sharedMaterial on first access (a new one when there is none), and shared from then on.</summary>
		public Material material
		{
			get
			{
				if (_material == null || _material != sharedMaterial)
				{
					_material = sharedMaterial != null ? new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" } : new Material((Shader)null);
					sharedMaterial = _material;
				}
				return _material;
			}
			set
			{
				_material = value;
				sharedMaterial = value;
			}
		}

		/// <summary>World bounds of the mesh of this object's MeshFilter (size zero without one), at the object's position.</summary>
		public Bounds bounds
		{
			get
			{
				var filter = GetComponent<MeshFilter>();
				var mesh = filter != null ? filter.sharedMesh : null;
				if (mesh == null || mesh.vertexCount == 0)
					return new Bounds(transform.position, Vector3.zero);
				var toWorld = transform.localToWorldMatrix;
				var vertices = mesh.vertices;
				var min = toWorld.MultiplyPoint3x4(vertices[0]);
				var max = min;
				foreach (var vertex in vertices)
				{
					var p = toWorld.MultiplyPoint3x4(vertex);
					min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
					max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
				}
				return new Bounds((min + max) / 2f, max - min);
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	/// <summary>A line renderer; nothing is drawn.</summary>
	public class LineRenderer : Renderer
	{
		public void SetPosition(int index, Vector3 position)
		{
		}

		public void SetColors(Color start, Color end)
		{
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }

		public Mesh mesh
		{
			get => sharedMesh;
			set => sharedMesh = value;
		}
	}
}
