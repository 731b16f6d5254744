using App.Controllers;
using App.Data;
using App.Models;
using App.Views.StartMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 13: after the intro the difficulty screen opens with the saved stars and the levels they unlock,
/// and a choice sets the level and moves on to the map.
/// </summary>
public class StartMenuTests : GameTest
{
	int _selections;

	void OnComplexitySelected()
	{
		_selections++;
	}

	/// <summary>A stand-in for a cut-scene prefab: an animated root, with a renderer at the given child path.</summary>
	static void CutScenePrefab(string path, params string[] rendererPath)
	{
		var t = new GameObject(path).transform;
		t.gameObject.AddComponent<Animator>();
		Object.DontDestroyOnLoad(t.gameObject);
		EngineLoop.Assets[path] = t.gameObject;
		foreach (var name in rendererPath)
		{
			var child = new GameObject(name).transform;
			child.parent = t;
			t = child;
		}
		t.gameObject.AddComponent<MeshRenderer>();
	}

	static Button Click(string path)
	{
		var button = BootScene.Get<Button>(path);
		button.onClick.Invoke();
		return button;
	}

	[Fact]
	public void AfterTheIntroAChosenOpenLevelIsSetAndTheMapStarts()
	{
		CutScenePrefab("CutScenes/flight", "playerROOT", "TRS", "Sphere");
		CutScenePrefab("CutScenes/attack");
		var saved = new PersistentModel();
		saved.StarsHistory[Complexity.Easy] = 1;
		ClientDataController.Save(saved);
		BootScene.ToStartMenu();
		var model = ActiveComponent.Model;
		model.ComplexitySelectedEvent.AddListener(OnComplexitySelected);
		var menu = BootScene.Get<StartMenuView>("DifficultyScreen");

		// The intro: the Start carousel, the Intro carousel closed by its button, then the cut scene,
		// whose two parts a click skips.
		var start = BootScene.Get<Button>("Carousel/StartButton");
		for (int i = 0; i < 600 && !start.gameObject.activeInHierarchy; i++)
			EngineLoop.Frame();
		EngineLoop.Frame();
		Assert.False(menu.gameObject.activeSelf);
		start.onClick.Invoke();
		for (int i = 0; i < 2; i++)
		{
			EngineLoop.RunFrames(3);
			Input.SetMouseButtonDown(0);
			EngineLoop.RunFrames(3);
		}
		Assert.True(menu.IsEnabled);
		Assert.True(menu.gameObject.activeSelf);

		// Easy shows its saved star and opens Normal; Hard stays shut and takes no press.
		Assert.True(BootScene.Get<Transform>("DifficultyScreen/EasyStars/StarLight1").gameObject.activeSelf);
		Assert.False(BootScene.Get<Transform>("DifficultyScreen/EasyStars/StarLight2").gameObject.activeSelf);
		Assert.False(Click("DifficultyScreen/HardButton").interactable);
		Assert.Null(model.ComplexitySet);

		// A second press in the same frame is not taken.
		Assert.True(Click("DifficultyScreen/NormalButton").interactable);
		Click("DifficultyScreen/EasyButton");
		Assert.Equal(Complexity.Medium, model.ComplexitySet.Complexity);
		Assert.Equal(1, _selections);
		Assert.Equal(model.ComplexitySet.StartTime, model.Resources.Time);

		EngineLoop.RunSeconds(1);
		Assert.Equal(ScenarioState.MetaStrategy, model.State);
		Assert.False(menu.gameObject.activeSelf);
	}

	[Fact]
	public void AMenuRedrawnAgainRaisesOneSelectionPerPress()
	{
		BootScene.ToStartMenu();
		var menu = BootScene.Get<StartMenuView>("DifficultyScreen");
		menu.Selected.AddListener(c => _selections++);

		menu.Redraw();
		Click("DifficultyScreen/EasyButton");
		Assert.Equal(1, _selections);
	}
}
