// Engine stand-in: Debug logs to the console (stdout) with a level prefix and raises Application.logMessageReceived.
using System;

namespace UnityEngine
{
	/// <summary>Logs to stdout ("[Log] ", "[Warning] ", "[Error] ", "[Exception] ") and to Application.logMessageReceived.</summary>
	public static class Debug
	{
		/// <summary>True in the editor (EngineLoop.IsEditor), as a release player build says false.</summary>
		public static bool isDebugBuild => EngineLoop.IsEditor;

		public static void Log(object message) => Write(LogType.Log, message, "");

		public static void LogWarning(object message) => Write(LogType.Warning, message, "");

		public static void LogError(object message) => Write(LogType.Error, message, new System.Diagnostics.StackTrace(1, true).ToString());

		public static void LogException(Exception exception)
		{
			var text = exception.GetType().FullName + ": " + exception.Message;
			Console.WriteLine("[Exception] " + exception);
			Application.RaiseLog(text, exception.StackTrace ?? "", LogType.Exception);
		}

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }

		static void Write(LogType type, object message, string stackTrace)
		{
			var text = message?.ToString() ?? "Null";
			Console.WriteLine("[" + type + "] " + text);
			Application.RaiseLog(text, stackTrace, type);
		}
	}
}
