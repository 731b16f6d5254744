// Engine stand-in: immediate GUI (plain: nothing drawn, nothing clicked).
namespace UnityEngine
{
	public static class GUILayout
	{
		public static bool Button(string text) => false;

		public static bool Toggle(bool value, string text) => value;

		public static Vector2 BeginScrollView(Vector2 scrollPosition) => scrollPosition;

		public static void EndScrollView()
		{
		}
	}
}
