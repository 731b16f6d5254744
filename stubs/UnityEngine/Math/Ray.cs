// Engine stand-in: ray (part of the UnityEngine replacement).
namespace UnityEngine
{
	/// <summary>Half-line from an origin along a normalized direction.</summary>
	public struct Ray
	{
		private Vector3 _direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			_direction = direction.normalized;
		}

		public Vector3 origin { get; set; }

		public Vector3 direction => _direction;
	}
}
