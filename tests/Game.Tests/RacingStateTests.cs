/*
 * Builds the racing level by hand and enters the racing state. The level has counters, an end
 * screen, star HUD, countdown images, a progress slider, a 31-node pipe template, the racer, and a
 * RacingController with one Mitochondrion pipe set. The model's top gameplay step is on a
 * Mitochondrion. EnterRacing runs the controller through init, disable and enable, then signals
 * PictureReady. The tests then ride in simulated time: one wins and checks the result, points and
 * end screen, the other lets the fail wave win.
 */
using App.Controllers;
using App.Controllers.Racing;
using App.Data;
using App.Models;
using App.Views;
using App.Views.Racing;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Utils.Splines.Pipes;
using Xunit;

/// <summary>Job 24: the racing state, entered with a GameStep as Controller enters it.</summary>
public class RacingStateTests : GameTest
{
	ViewModel _viewModel;
	Model _model;
	GameStep _step;
	RacingController _racing;
	RacingCountdownView _countdown;
	RacingEndScreenView _endScreen;
	MultiSlider _slider;
	PipeRacer _racer;
	int _done;
	bool _shown;

	/// <summary>The racing level and its UI (gaps.md §9 rows 10, 11, 19), the model with a step on a Mitochondrion.</summary>
	void BuildRacing()
	{
		Scene.DefaultComponentsBase = null;
		Program.LoadStaticData();
		_viewModel = new ViewModel();
		_model = RacingScene.InitGeneral(_viewModel);
		// Sixty seconds of outrun time, which the winning test expects back as StartOutrunTime.
		_model.Resources.Time = 60;
		var data = new MetaObjectData { Type = MetaObjectType.Mitochondrion, Name = "Mitochondrion" };
		_step = new GameStep { Node = new Node { MetaObject = new MetaObject { Data = data } }, RacingParams = new RacingParams { StepNumber = 1 } };
		// The step's Mitochondrion type matches the only pipe set added below. Its data name is
		// what the end screen shows as the organelle.
		_model.GameplaySteps.Push(_step);

		foreach (var name in new[] { "LeftCounter", "RightCounter" })
			RacingScene.Add<Text>("Counter", RacingScene.Add<Transform>(name));
		var end = RacingScene.Add<Transform>("RacingEndScreen");
		foreach (var name in new[] { "OrganelleName", "ProteinCounter", "TimeCounter", "RacingStatsText" })
			RacingScene.Add<Text>(name, end);
		var stars = RacingScene.Add<Transform>("Stars", RacingScene.Add<Transform>("HelmetUI"));
		foreach (var name in new[] { "StarLight1", "StarLight2", "StarLight3" })
			RacingScene.Add<Transform>(name, stars);
		RacingScene.Add<ParticleSystem>("Particles", stars);
		_endScreen = end.gameObject.AddComponent<RacingEndScreenView>();
		var countdown = RacingScene.Add<Transform>("CountDown");
		foreach (var name in new[] { "ImageFX1", "ImageFX2", "Image1", "Image2", "Image3", "ImageGo" })
			RacingScene.Add<Image>(name, countdown);
		_countdown = countdown.gameObject.AddComponent<RacingCountdownView>();
		_slider = RacingScene.Add<MultiSlider>("MultiSliderRacing");
		_slider.Slider = RacingScene.Add<Slider>("Slider", _slider.transform);

		// 31 nodes 10 units apart make a 300-unit pipe. It stays an inactive template, and the
		// test later finds the controller's copy by PIPE_OBJECT_NAME.
		var pipe = RacingScene.CreatePipe(31, RacingScene.Prefabs());
		_racer = RacingScene.CreateRacer();
		_racing = RacingScene.Add<RacingController>("racing");
		var set = new RacingController.PipeSet { MetaObjectType = MetaObjectType.Mitochondrion };
		set.Pipes.Add(pipe.gameObject);
		_racing.PipesSets.Add(set);
	}

	/// <summary>As Controller.OnInit, OnStateChanged(MetaStrategy, Racing) and OnLevelLoaded do.</summary>
	void EnterRacing()
	{
		_racing.Init();
		_racing.Disable();
		// The StateDone listener goes on before Enable, so every completion after entering is
		// counted.
		_racing.StateDone.AddListener(s => _done++);
		_racing.Enable();
		// Three frames let the level come up before PictureReady; afterwards the countdown runs
		// and the racer stands still.
		EngineLoop.RunFrames(3);
		_viewModel.PictureReady.Invoke();
	}

	[Fact]
	public void EnteringRacingCountsDownRidesToTheFinishAndShowsTheResults()
	{
		BuildRacing();
		EnterRacing();
		Assert.NotEmpty(GameObject.Find(RacingController.CONTAINER_OBJECT_NAME).GetComponent<RacingContainer>().Items);
		Assert.Equal(GameObject.Find(RacingController.PIPE_OBJECT_NAME).GetComponent<Pipe>(), _racer.Pipe);
		Assert.True(_countdown.IsEnabled);
		Assert.False(_racer.IsMoving);

		// At 4.1 s the countdown is over and the racer moves.
		EngineLoop.RunSeconds(4.1f);
		Assert.False(_countdown.IsEnabled);
		Assert.True(_racer.IsMoving);
		Assert.True(_viewModel.IsMovingOnRacing);
		EngineLoop.RunSeconds(5);
		var progress = _slider.Slider.value;
		Assert.InRange(progress, 0.1f, 0.6f);
		// Progress is T over 1 - GetEndT, so it reaches 1 where the end zone starts. For example,
		// an end T of 0.1 and a T of 0.27 give 0.3.
		Assert.Equal(progress, _racer.T / (1 - _racer.GetEndT()), 3);

		_viewModel.RacingEndScreenSwitched.AddListener(on => _shown = on);
		// Rides up to 60 s in 0.1 s steps and stops as soon as the end screen is reported on.
		for (int i = 0; i < 600 && !_shown; i++)
			EngineLoop.RunSeconds(0.1f);
		Assert.True(_shown);
		Assert.True(_endScreen.IsEnabled);
		Assert.False(_viewModel.IsMovingOnRacing);

		var result = _step.RacingResult;
		Assert.True(result.WasApplied);
		Assert.Equal(60f, result.StartOutrunTime);
		Assert.InRange(result.Score, 1, 3);
		Assert.Equal(_model.Resources.Points, result.EndPoints);
		// PointsPerSession is 20 in RacingScene.Params, so a win ends with at least that many
		// points.
		Assert.True(result.EndPoints >= 20, "points per session are added on a win");
		Assert.Equal(1, _model.FinishedGameplayStepsCount);
		var stats = GameObject.Find("RacingEndScreen/RacingStatsText").GetComponent<Text>().text;
		Assert.StartsWith("Obstacles hit: <color=", stats);
		// With each closing percent tag removed no percent sign is left, so every percentage sits
		// inside a colour tag.
		Assert.DoesNotContain("%", stats.Replace("%</color>", ""));
		Assert.Equal("Mitochondrion", GameObject.Find("RacingEndScreen/OrganelleName").GetComponent<Text>().text);

		// The end screen stays five seconds before the state is done.
		EngineLoop.RunSeconds(4.5f);
		// At 4.5 s the state is not done; one more second completes it exactly once.
		Assert.Equal(0, _done);
		EngineLoop.RunSeconds(1);
		Assert.Equal(1, _done);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}

	[Fact]
	public void CaughtByTheWaveTheRaceIsLostWithoutEndScreenOrSessionPoints()
	{
		BuildRacing();
		// No safe fails and a wave far faster than the racer, starting at once two seconds behind.
		var p = _model.ComplexitySet.RacingParams;
		p.SafeFailuresCount = 0;
		p.FailObjectSpeed = 60;
		p.FailObjectOffsetTime = 0;
		_model.Resources.Time = 2;
		EnterRacing();

		// At most 30 simulated seconds, in one-second steps, until StateDone fires.
		for (int i = 0; i < 30 && _done == 0; i++)
			EngineLoop.RunSeconds(1);

		Assert.Equal(1, _done);
		var result = _step.RacingResult;
		// A loss scores 0, leaves no outrun time, adds no points and never shows the end screen.
		Assert.Equal(0, result.Score);
		Assert.Equal(0f, result.EndOutrunTime);
		Assert.Equal(0f, result.EndPoints - result.StartPoints);
		Assert.False(_endScreen.IsEnabled);
	}
}
