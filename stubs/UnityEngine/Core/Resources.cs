// Engine stand-in: Resources.Load of text assets from EngineLoop.ResourcesPath; every other asset is absent (null) unless a test put it in EngineLoop.Assets.
using System;
using System.IO;

namespace UnityEngine
{
	/// <summary>Loads text assets &lt;ResourcesPath&gt;/&lt;path&gt;.(json|txt|bytes|csv); any other asset gives null.</summary>
	public static class Resources
	{
		static readonly string[] _extensions = { ".json", ".txt", ".bytes", ".csv" };

		public static Object Load(string path) => Load(path, typeof(Object));

		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path != null && EngineLoop.Assets.TryGetValue(path, out var asset) && systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			if (path == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return null;
			foreach (var ext in _extensions)
			{
				var file = Path.Combine(EngineLoop.ResourcesPath, path + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}
	}

	/// <summary>A text file loaded as an asset.</summary>
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset(string text)
		{
			_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? "");
		}

		internal TextAsset(byte[] bytes)
		{
			_bytes = bytes;
		}

		public string text
		{
			get
			{
				using (var reader = new StreamReader(new MemoryStream(_bytes), System.Text.Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}

	}
}
