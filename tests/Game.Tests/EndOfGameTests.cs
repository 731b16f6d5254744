using System.Linq;
using App.Controllers.Racing;
using App.Data;
using App.Models;
using App.Views.Meta;
using App.Views.StartMenu;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 22: back on the map after the last racing, MetaGameController scores the game
/// (Logic.CalculateFinalScore), raises the stars history, records the result, fills the EndGameView and
/// plays the win or defeat cut scene, whose callback shows the end screen; its button restarts the app
/// with the result kept. The racing and the cut scenes need their art (pipes, "CutScenes/..."), absent
/// here, so the test ends the racing as the racer would and shows the end screen as the callback would.
/// </summary>
public class EndOfGameTests : GameTest
{
	Model _model;

	/// <summary>Boots, picks the tutorial level with a stored star, and races to a node of the map.</summary>
	GameStep StartRacing()
	{
		BootScene.ToStartMenu();
		_model = ActiveComponent.Model;
		_model.PersistentModel.StarsHistory[Complexity.Easy] = 1;
		BootScene.Get<StartMenuView>("DifficultyScreen").Enable();
		BootScene.Get<Button>("DifficultyScreen/EasyButton").onClick.Invoke();
		EngineLoop.RunSeconds(1);
		_model.MetaModel.RootCandidate = _model.MetaModel.Tree.Rows.Last().First();
		_model.MetaModel.FireRootCandidateUpdate();
		EngineLoop.RunSeconds(1);
		return _model.GameplaySteps.Peek();
	}

	void FinishRacing(GameStep step, int score)
	{
		step.RacingResult = new RacingResult { Score = score, WasApplied = true, Items = new ItemType[0] };
		var racing = Object.FindObjectOfType<RacingController>();
		racing.StateDone.Invoke(racing);
		EngineLoop.RunSeconds(1);
		Assert.Equal(ScenarioState.MetaStrategy, _model.State);
	}

	[Fact]
	public void WonGameScoresShowsTheEndScreenAndItsButtonRestartsWithTheResultKept()
	{
		var step = StartRacing();
		step.RacingParams.IsFinal = true;
		FinishRacing(step, 2);

		Assert.Equal(2, _model.PersistentModel.StarsHistory[Complexity.Easy]);
		var result = Assert.Single(_model.InstanceModel.Results);
		Assert.True(result.IsWin);
		Assert.Equal(2, result.Score);
		Assert.Equal("Good job!", BootScene.Get<Text>("GameEndScreen/TitleText").text);
		Assert.Equal("Play again", BootScene.Get<Text>("GameEndScreen/Button/ButtonText").text);
		Assert.Contains(Logs, l => l.StartsWith("Log: GameResult:win:"));
		var endScreen = BootScene.Get<EndGameView>("GameEndScreen");
		Assert.False(endScreen.gameObject.activeSelf);

		var button = BootScene.Get<Transform>("GameEndScreen/Button").gameObject.AddComponent<Button>();
		endScreen.Enable();
		EngineLoop.RunSeconds(0.5f);
		var stars = BootScene.Get<Transform>("HelmetUI/Stars");
		Assert.Equal(new[] { true, true, false }, new[] { 0, 1, 2 }.Select(i => stars.GetChild(i).gameObject.activeSelf));

		button.onClick.Invoke();
		Assert.False(endScreen.gameObject.activeSelf);
		BootScene.RunRelaunch();

		var relaunched = ActiveComponent.Model;
		Assert.NotSame(_model, relaunched);
		Assert.Equal(2, relaunched.InstanceModel.LaunchNumber);
		Assert.Same(result, Assert.Single(relaunched.InstanceModel.Results));
		Assert.Equal(2, relaunched.PersistentModel.StarsHistory[Complexity.Easy]);
	}

	[Fact]
	public void GameWithoutTimeLeftIsLostWithNoStarsAndKeepsTheStarsHistory()
	{
		var step = StartRacing();
		_model.Resources.Time = 0;
		FinishRacing(step, 0);

		Assert.Equal(1, _model.PersistentModel.StarsHistory[Complexity.Easy]);
		var result = Assert.Single(_model.InstanceModel.Results);
		Assert.False(result.IsWin);
		Assert.Equal(0, result.Score);
		Assert.Equal("The cell is lost. Try again!", BootScene.Get<Text>("GameEndScreen/TitleText").text);
		Assert.Equal("Try again", BootScene.Get<Text>("GameEndScreen/Button/ButtonText").text);
		Assert.Contains(Logs, l => l.StartsWith("Log: GameResult:def:"));
	}
}
