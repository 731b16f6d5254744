// Engine stand-in: 2D rectangle (part of the UnityEngine replacement).
namespace UnityEngine
{
	/// <summary>Rectangle from its corner (x, y) and size.</summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		/// <summary>True when the point lies inside (min edges included, max edges excluded).</summary>
		public bool Contains(Vector2 point) =>
			point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
	}
}
