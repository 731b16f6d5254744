// Engine stand-in: textures (plain: sizes and settings kept, no pixels drawn).
namespace UnityEngine
{
	public enum TextureFormat { RGB24 = 3 }
	public enum RenderTextureFormat { ARGB32 = 0, Default = 7 }
	public enum TextureWrapMode { Clamp = 1 }
	public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	/// <summary>A texture of a given size; the pixels set on it are not kept.</summary>
	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		public void SetPixels(Color[] colors)
		{
		}

		/// <summary>Nothing is rendered, so there are no pixels to read: does nothing.</summary>
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		/// <summary>No image encoder here: an empty array.</summary>
		public byte[] EncodeToPNG() => new byte[0];
	}

	/// <summary>A cubemap of the given size; its faces hold no pixels (all clear).</summary>
	public sealed class Cubemap : Texture
	{
		public Cubemap(int width, TextureFormat format, bool mipChain)
		{
			this.width = width;
			height = width;
		}

		public Color[] GetPixels(CubemapFace face) => new Color[width * width];
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
			: this(width, height, depth, RenderTextureFormat.Default)
		{
		}

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture active { get; set; }

		public bool isCubemap { get; set; }
		public bool useMipMap { get; set; }

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default) =>
			new RenderTexture(width, height, depthBuffer, format);

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}

		public void Release()
		{
		}
	}

	public sealed class Sprite : Object
	{
	}
}
