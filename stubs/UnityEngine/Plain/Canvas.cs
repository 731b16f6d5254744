// Engine stand-in: canvas and rect utilities (plain: nothing drawn).
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera { get; set; }
	}

	/// <summary>Screen point tests against rect transforms, by plain geometry.</summary>
	public static class RectTransformUtility
	{
		/// <summary>The ray through a screen point: from the camera, or straight along +z from the point when there is none.</summary>
		public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
		{
			if (cam == null)
				return new Ray(new Vector3(screenPos.x, screenPos.y, 0f), Vector3.forward);
			return cam.ScreenPointToRay(screenPos);
		}

		/// <summary>Whether the ray through the screen point crosses the rect in the rect's own plane.</summary>
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if (rect == null)
				return false;
			var ray = ScreenPointToRay(cam, screenPoint);
			var toLocal = Matrix4x4.Inverse(rect.localToWorldMatrix);
			var origin = toLocal.MultiplyPoint3x4(ray.origin);
			var direction = toLocal.MultiplyVector(ray.direction);
			if (direction.z == 0f)
				return false;
			float t = -origin.z / direction.z;
			var hit = origin + direction * t;
			return rect.rect.Contains(new Vector2(hit.x, hit.y));
		}
	}
}
