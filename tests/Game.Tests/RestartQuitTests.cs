using App.Controllers;
using App.Data;
using App.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 3: the pause menu's exit buttons restart the game in the same process or quit the app.</summary>
public class RestartQuitTests : GameTest
{
	static void ClickInPauseMenu(string button)
	{
		EngineLoop.PressKey(KeyCode.Escape);
		EngineLoop.RunFrames(2);
		BootScene.Get<Button>("PauseMenu/" + button).onClick.Invoke();
	}

	[Fact]
	public void ExitGameRelaunchesWithTheSameInstanceModel()
	{
		BootScene.ToStartMenu();
		var program = Program.Instance;
		var oldModel = ActiveComponent.Model;
		var oldController = Utils.SceneData.SystemGObject.GetComponent<Controller>();

		ClickInPauseMenu("ExitGameButton");
		BootScene.RunRelaunch();

		var model = ActiveComponent.Model;
		Assert.NotSame(oldModel, model);
		Assert.Same(oldModel.InstanceModel, model.InstanceModel);
		Assert.Equal(2, model.InstanceModel.LaunchNumber);
		Assert.True(Logic.IsRestarted(model));
		// A game left unfinished counts as a null result.
		Assert.Equal(new GameResults[] { null }, model.InstanceModel.Results);
		Assert.Equal(2, model.PersistentModel.LaunchNumber);
		Assert.Equal(ScenarioState.StartMenu, model.State);

		// The old services are gone; the boot level's second Program gave way to the first.
		Assert.True(oldController == null);
		Assert.Single(Object.FindObjectsOfType<Controller>());
		Assert.Same(program, Program.Instance);
		Assert.Single(Object.FindObjectsOfType<Program>());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ExitAppSavesAndQuits()
	{
		BootScene.ToStartMenu();
		var steam = new GameObject("SteamManager");
		ActiveComponent.Model.PersistentModel.StarsHistory[Complexity.Hard] = 3;

		ClickInPauseMenu("ExitAppButton");
		EngineLoop.RunFrames(3);

		Assert.True(EngineLoop.QuitRequested);
		Assert.True(steam == null);
		Assert.Equal(3, ClientDataController.Load().StarsHistory[Complexity.Hard]);
	}
}
