using System.Reflection;
using App.Controllers;
using App.Data;
using UnityEngine;
using Xunit;

/// <summary>Job 4: the persistent model is saved in PlayerPrefs and loaded at the next launch.</summary>
public class SaveLoadTests : GameTest
{
	/// <summary>The key ClientDataController saves under.</summary>
	static readonly string SaveKey = (string)typeof(ClientDataController).GetField("APP_KEY", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

	[Fact]
	public void ProgressSurvivesAnAppRestart()
	{
		// An unreadable save is dropped: the launch starts from a fresh persistent model.
		PlayerPrefs.SetString(SaveKey, "{not json");
		BootScene.ToStartMenu();
		var saved = ActiveComponent.Model.PersistentModel;
		Assert.Equal(1, saved.LaunchNumber);
		Assert.Contains("Warning: unable to read persistent data", Logs);

		saved.StarsHistory[Complexity.Medium] = 2;
		saved.PlayedAssistantEvents.Add(AssistantEvent.ShopHowTo);
		Application.Quit();
		EngineLoop.Frame();

		// A new process: a fresh engine world reading the same PlayerPrefs file.
		EngineLoop.Reset();
		ActiveComponent.ResetGeneralComponents();
		BootScene.ToStartMenu();
		var loaded = ActiveComponent.Model.PersistentModel;
		Assert.Equal(2, loaded.LaunchNumber);
		Assert.Equal(2, loaded.StarsHistory[Complexity.Medium]);
		Assert.Equal(0, loaded.StarsHistory[Complexity.Easy]);
		Assert.Equal(4, loaded.StarsHistory.Count);
		Assert.Equal(new[] { AssistantEvent.ShopHowTo }, loaded.PlayedAssistantEvents);
	}
}
