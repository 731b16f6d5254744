// Engine stand-in: immediate drawing (plain: nothing is drawn).
namespace UnityEngine
{
	public static class Graphics
	{
		/// <summary>
		/// Unity's Blit copies the source into dest, but these Blit calls leave dest untouched.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest)
		{
		}

		public static void Blit(Texture source, RenderTexture dest, Material mat)
		{
		}

		public static void BlitMultiTap(Texture source, RenderTexture dest, Material mat, params Vector2[] offsets)
		{
		}

		public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
		{
		}
	}

	/// <summary>Immediate mode drawing; only the modelview matrix is kept.</summary>
	public static class GL
	{
		public const int LINES = 1;
		public const int TRIANGLE_STRIP = 5;
		public const int QUADS = 7;

		public static Matrix4x4 modelview { get; set; } = Matrix4x4.identity;

		public static void PushMatrix()
		{
		}

		/// <summary>
		/// Unity's PopMatrix restores the modelview saved by PushMatrix, but here a modelview set
		/// in between stays.
		/// </summary>
		public static void PopMatrix()
		{
		}

		public static void LoadProjectionMatrix(Matrix4x4 mat)
		{
		}

		public static void Begin(int mode)
		{
		}

		public static void End()
		{
		}

		public static void Vertex(Vector3 v)
		{
		}

		public static void Vertex3(float x, float y, float z)
		{
		}

		public static void Color(Color c)
		{
		}

		public static void TexCoord2(float x, float y)
		{
		}
	}

	/// <summary>Editor gizmos; only the colour is kept.</summary>
	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawLine(Vector3 from, Vector3 to)
		{
		}

		public static void DrawRay(Vector3 from, Vector3 direction)
		{
		}

		public static void DrawWireSphere(Vector3 center, float radius)
		{
		}

		public static void DrawSphere(Vector3 center, float radius)
		{
		}

		public static void DrawWireCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawCube(Vector3 center, Vector3 size)
		{
		}

		public static void DrawIcon(Vector3 center, string name)
		{
		}
	}
}
