// Engine stand-in: Application (levels are blank scenes swapped by EngineLoop, quit, log callback).
using System;

namespace UnityEngine
{
	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	/// <summary>Application state: levels, editor/playing flags, quit, and the log callback.</summary>
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Raised for every Debug.Log*, so tests can observe logs.</summary>
		public static event LogCallback logMessageReceived;

		public static bool isEditor => EngineLoop.IsEditor;

		public static bool isPlaying => true;

		/// <summary>The folder of the running program (the player's data folder).</summary>
		public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

		public static int loadedLevel => EngineLoop.LevelIndex;

		public static string loadedLevelName => EngineLoop.LevelName;

		/// <summary>At the end of the frame: destroys non-persistent objects, makes a blank level, sends OnLevelWasLoaded.</summary>
		public static void LoadLevel(string name) => EngineLoop.QueueLevel(name, false);

		/// <summary>At the end of the frame; the current objects stay.</summary>
		public static void LoadLevelAdditive(string name) => EngineLoop.QueueLevel(name, true);

		public static AsyncOperation LoadLevelAsync(string name) => EngineLoop.QueueLevel(name, false);

		public static AsyncOperation LoadLevelAsync(int index) => EngineLoop.QueueLevel(EngineLoop.LevelNameOf(index), false, index);

		public static AsyncOperation LoadLevelAdditiveAsync(string name) => EngineLoop.QueueLevel(name, true);

		/// <summary>Sets EngineLoop.QuitRequested; OnApplicationQuit is sent at the end of the frame and the host stops.</summary>
		public static void Quit()
		{
			EngineLoop.QuitRequested = true;
		}

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			try
			{
				logMessageReceived?.Invoke(condition, stackTrace, type);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("[Exception] in logMessageReceived: " + e);
			}
		}
	}
}
