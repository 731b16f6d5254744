// Engine stand-in: axis-aligned box (part of the UnityEngine replacement).
namespace UnityEngine
{
	/// <summary>Axis-aligned bounding box given by centre and size.</summary>
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			extents = size * 0.5f;
		}

		public Vector3 size => extents * 2f;

		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		/// <summary>Grows the size by <paramref name="amount"/> along every axis.</summary>
		public void Expand(float amount)
		{
			amount *= 0.5f;
			extents += new Vector3(amount, amount, amount);
		}

		public bool Intersects(Bounds other)
		{
			Vector3 aMin = min, aMax = max, bMin = other.min, bMax = other.max;
			return aMin.x <= bMax.x && aMax.x >= bMin.x
				&& aMin.y <= bMax.y && aMax.y >= bMin.y
				&& aMin.z <= bMax.z && aMax.z >= bMin.z;
		}
	}
}
