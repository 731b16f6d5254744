// Engine stand-in: PlayerPrefs kept in a JSON dictionary file (EngineLoop.PrefsPath).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>String preferences; Save writes them to EngineLoop.PrefsPath, read on first use and on EngineLoop.Reset.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> _values;

		static Dictionary<string, string> Values
		{
			get
			{
				if (_values == null)
					Reload();
				return _values;
			}
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static string GetString(string key) => GetString(key, "");

		public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;

		/// <summary>
		/// Only string prefs exist here; Unity also stores ints and floats.
		/// </summary>
		public static void SetString(string key, string value) => Values[key] = value;

		public static void Save()
		{
			var path = Path.GetFullPath(EngineLoop.PrefsPath);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			// Save writes every pref as indented JSON to a file, where Unity keeps them in a
			// platform store such as the Windows registry.
			File.WriteAllText(path, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true }));
		}

		internal static void Reload()
		{
			_values = new Dictionary<string, string>();
			var path = Path.GetFullPath(EngineLoop.PrefsPath);
			if (!File.Exists(path))
				return;
			try
			{
				_values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? _values;
			}
			catch (JsonException e)
			{
				Debug.LogWarning("PlayerPrefs: can't read " + path + ": " + e.Message);
			}
		}

		internal static void Unload() => _values = null;
	}
}
