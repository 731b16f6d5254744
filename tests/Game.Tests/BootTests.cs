using System.IO;
using App.Controllers;
using App.Data;
using App.Views;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 1: Program loads the config and the static data, builds the model, saves, and starts view and controller.</summary>
public class BootTests : GameTest
{
	[Fact]
	public void ProgramBootsFromConfigAndDataIntoTheStartMenu()
	{
		// The not-baked config shortens the headset wait from the default 7 s to 1 s.
		var config = ResourcesManager.Resources.GetNotBakedPath("configs/config", "json");
		File.WriteAllText(config, "{\"VRHSWLoadingTimeout\": 1}");
		try
		{
			BootScene.Start();
			EngineLoop.RunSeconds(1);
			Assert.Equal(ScenarioState.Loading, ActiveComponent.Model.State);
			EngineLoop.RunSeconds(1);
		}
		finally
		{
			File.Delete(config);
		}

		var model = ActiveComponent.Model;
		Assert.Equal(ScenarioState.StartMenu, model.State);
		Assert.Equal(1, model.InstanceModel.LaunchNumber);
		Assert.Equal(1, model.PersistentModel.LaunchNumber);
		Assert.NotNull(model.MetaModel.Tree);
		Assert.Equal(1, ClientDataController.Load().LaunchNumber);

		var system = Utils.SceneData.SystemGObject;
		Assert.NotNull(system.GetComponent<Controller>());
		Assert.NotNull(system.GetComponent<View>());
		// The difficulty names come from the static data's texts.
		Assert.Equal("Tutorial", BootScene.Get<Text>("DifficultyScreen/EasyText").text);
	}
}
