// Engine stand-in: physics (plain: no simulation; raycasts find nothing, physics messages come only through EngineLoop.Send).
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		/// <summary>Nothing is simulated, so nothing is hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			return false;
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; }
	}

	/// <summary>A collider that keeps its settings; its bounds sit at the object's position.</summary>
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		/// <summary>The box at the object's position (plus center), scaled by the lossy scale.</summary>
		public override Bounds bounds
		{
			get
			{
				var scale = transform.lossyScale;
				var scaled = Vector3.Scale(size, scale);
				return new Bounds(transform.position + Vector3.Scale(center, scale), new Vector3(Mathf.Abs(scaled.x), Mathf.Abs(scaled.y), Mathf.Abs(scaled.z)));
			}
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; }
		public float radius { get; set; } = 0.5f;

		/// <summary>The sphere's box at the object's position (plus center), its radius scaled by the largest axis of the lossy scale.</summary>
		public override Bounds bounds
		{
			get
			{
				var scale = transform.lossyScale;
				float diameter = 2f * radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
				return new Bounds(transform.position + Vector3.Scale(center, scale), new Vector3(diameter, diameter, diameter));
			}
		}
	}

	/// <summary>A collision as sent to OnCollisionEnter; the sender fills its contacts.</summary>
	public class Collision
	{
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}

	public struct ContactPoint
	{
		public ContactPoint(Vector3 point, Vector3 normal, Collider otherCollider)
		{
			this.point = point;
			this.normal = normal;
			this.otherCollider = otherCollider;
		}

		public Vector3 point { get; }
		public Vector3 normal { get; }
		public Collider otherCollider { get; }
	}

	/// <summary>A layer mask; layer names are the engine's built-in ones, and any other name gets the next free user layer (8 and up).</summary>
	public struct LayerMask
	{
		private static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
		};

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) => mask.value;

		public static int NameToLayer(string layerName)
		{
			if (!Layers.TryGetValue(layerName, out int layer))
			{
				layer = Layers.Count + 3;
				if (layer > 31)
					return -1;
				Layers[layerName] = layer;
			}
			return layer;
		}
	}
}
