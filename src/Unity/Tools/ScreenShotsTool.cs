using System.IO;
using Unity.Components.Logs;
using UnityEngine;

namespace Unity.Tools
{
	/// <summary>
	/// Saves shots of what the main camera sees.
	/// </summary>
	public static class ScreenShotsTool
	{
		/// <summary>
		/// Renders the main camera at screen size and writes the PNG to path + "." + extension,
		/// creating the folder when needed.
		/// </summary>
		public static void ShotRealSize(string path, string extension)
		{
			var camera = Camera.main;
			if (camera == null)
			{
				Log.Warning("screenshot: no main camera");
				return;
			}

			int width = Screen.width;
			int height = Screen.height;

			var renderTexture = RenderTexture.GetTemporary(width, height, 24);
			var oldTarget = camera.targetTexture;
			camera.targetTexture = renderTexture;
			camera.Render();
			camera.targetTexture = oldTarget;

			var oldActive = RenderTexture.active;
			RenderTexture.active = renderTexture;
			var texture = new Texture2D(width, height, TextureFormat.RGB24, false);
			texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
			RenderTexture.active = oldActive;
			RenderTexture.ReleaseTemporary(renderTexture);

			var file = path + "." + extension;
			var folder = Path.GetDirectoryName(file);
			if (!string.IsNullOrEmpty(folder))
				Directory.CreateDirectory(folder);
			File.WriteAllBytes(file, texture.EncodeToPNG());
			Object.Destroy(texture);

			Log.Debug("screenshot: saved '{0}'", file);
		}
	}
}
