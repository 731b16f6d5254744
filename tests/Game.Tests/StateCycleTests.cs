using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Controllers.Meta;
using App.Controllers.Racing;
using App.Controllers.StartMenu;
using App.Data;
using App.Views.StartMenu;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 2: Controller runs Loading → StartMenu → MetaStrategy → Racing → MetaStrategy as each state finishes.</summary>
public class StateCycleTests : GameTest
{
	readonly List<string> _changes = new List<string>();

	void OnStateChanged(ScenarioState from, ScenarioState to)
	{
		_changes.Add(from + ">" + to);
	}

	/// <summary>The state and level reached, and that only the current state's controller is enabled.</summary>
	void AssertAt(ScenarioState state, string level)
	{
		Assert.Equal(state, ActiveComponent.Model.State);
		Assert.Equal(level, Application.loadedLevelName);
		var states = new Dictionary<ScenarioState, StateController>
		{
			{ ScenarioState.StartMenu, Object.FindObjectOfType<StartMenuController>() },
			{ ScenarioState.MetaStrategy, Object.FindObjectOfType<MetaGameController>() },
			{ ScenarioState.Racing, Object.FindObjectOfType<RacingController>() },
		};
		foreach (var s in states)
			Assert.Equal(s.Key == state, s.Value.IsEnabled);
	}

	[Fact]
	public void EachFinishedStateLoadsTheNextLevelAndState()
	{
		BootScene.Start();
		// A boot-level anchor takes the rig; the rig is handed back before the level goes.
		var anchor = new GameObject("PlayerPlace");
		anchor.transform.position = new Vector3(0, 5, 0);
		anchor.AddComponent<SceneAnchor>().ObjectName = "Player";
		Input.SetKey(KeyCode.Space, true);
		EngineLoop.RunSeconds(1);
		Input.SetKey(KeyCode.Space, false);
		ActiveComponent.Model.StateChanged.AddListener(OnStateChanged);

		AssertAt(ScenarioState.StartMenu, "metagame");
		Assert.True(anchor == null);
		Assert.True(BootScene.Player != null);
		Assert.Equal(5f, BootScene.Player.transform.position.y, 3);

		// The start menu ends with a difficulty choice (the menu opened by hand here: StartMenuTests runs the intro).
		BootScene.Get<StartMenuView>("DifficultyScreen").Enable();
		BootScene.Get<Button>("DifficultyScreen/EasyButton").onClick.Invoke();
		EngineLoop.RunSeconds(1);
		AssertAt(ScenarioState.MetaStrategy, "metagame");

		// The map ends when a root candidate is chosen: a racing step is pushed.
		var meta = ActiveComponent.Model.MetaModel;
		meta.RootCandidate = meta.Tree.Rows.Last().First();
		meta.FireRootCandidateUpdate();
		EngineLoop.RunSeconds(1);
		AssertAt(ScenarioState.Racing, "racing");
		Assert.Single(ActiveComponent.Model.GameplaySteps);

		var racing = Object.FindObjectOfType<RacingController>();
		racing.StateDone.Invoke(racing);
		EngineLoop.RunSeconds(1);
		AssertAt(ScenarioState.MetaStrategy, "metagame");

		Assert.Equal(new[] { "StartMenu>MetaStrategy", "MetaStrategy>Racing", "Racing>MetaStrategy" }, _changes);
		Assert.True(BootScene.Player != null);
	}
}
