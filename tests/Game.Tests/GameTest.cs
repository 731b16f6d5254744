using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh engine world with its PlayerPrefs file in a temp folder, no shared game
/// components, and the logs of the test collected in Logs.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string TempDir;
	protected readonly List<string> Logs = new List<string>();

	protected GameTest()
	{
		TempDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(TempDir);
		EngineLoop.PrefsPath = Path.Combine(TempDir, "playerprefs.json");
		EngineLoop.Reset();
		ActiveComponent.ResetGeneralComponents();
		Application.logMessageReceived += OnLog;
	}

	void OnLog(string condition, string stackTrace, LogType type)
	{
		Logs.Add(type + ": " + condition);
	}

	public virtual void Dispose()
	{
		Application.logMessageReceived -= OnLog;
		EngineLoop.Reset();
		ActiveComponent.ResetGeneralComponents();
		try { Directory.Delete(TempDir, true); } catch (IOException) { }
	}
}
