namespace Unity.Components.Logs
{
	/// <summary>
	/// The game's log, written through the engine's Debug. The message is formatted only when
	/// arguments are given, so a message holding braces (raw JSON) may be passed alone.
	/// </summary>
	public static class Log
	{
		public static void Debug(string format, params object[] args)
		{
			UnityEngine.Debug.Log(Format(format, args));
		}

		/// <summary>
		/// As Debug (the generators' summaries use it).
		/// </summary>
		public static void DebugS(string format, params object[] args)
		{
			Debug(format, args);
		}

		public static void Warning(string format, params object[] args)
		{
			UnityEngine.Debug.LogWarning(Format(format, args));
		}

		public static void Error(string format, params object[] args)
		{
			UnityEngine.Debug.LogError(Format(format, args));
		}

		/// <summary>
		/// Reports data that the scene or static data lacks.
		/// </summary>
		public static void DataAssert(string message)
		{
			UnityEngine.Debug.LogError("data assert: " + message);
		}

		static string Format(string format, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return format;
			}
			return string.Format(format, args);
		}
	}
}
