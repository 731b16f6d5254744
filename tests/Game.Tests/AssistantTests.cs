/*
 * Each test drives the game's dialog system by raising view-model or assistant events and running
 * the engine loop for fixed spans of seconds, then compares what was recorded in _shown. Every
 * DialogChanged notification appends one entry: the subtitle text while the subtitles are enabled,
 * otherwise null. So a line that plays and ends normally leaves its text followed by a null.
 * StartAssistant builds a started game and inits the Assistant. The last test instead builds a
 * bare DialogsController over three one-second dialogs and records dialog ids. xUnit makes a new
 * instance per test, so _shown starts empty each time.
 */
using System.Collections.Generic;
using App.Controllers;
using App.Data;
using App.Models;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 14: the Assistant, Init'ed as Controller does, plays the dialogs of assistant events (raised by
/// AssistantProxy from view-model events) one at a time, shows them as subtitles and sets the resources
/// HUD for tutorial steps; execution types and play frequencies decide what plays.
/// </summary>
public class AssistantTests : GameTest
{
	/// <summary>
	/// One entry per DialogChanged, in order; null means the subtitles were hidden or no dialog was
	/// current.
	/// </summary>
	readonly List<string> _shown = new List<string>();
	ViewModel _viewModel;
	Text _subtitles;

	/// <summary>
	/// Used only with the bare DialogsController, which has no subtitles to read.
	/// </summary>
	void OnDialogIdChanged()
	{
		_shown.Add(_viewModel.CurrentDialog?.Id);
	}

	/// <summary>
	/// Reads the subtitle object, so it records only what a player would see.
	/// </summary>
	void OnDialogChanged()
	{
		_shown.Add(_subtitles.enabled ? _subtitles.text : null);
	}

	StaticData StartAssistant(out Model model)
	{
		var data = ComplexEffectsTests.StartGame(out model, out _viewModel);
		_subtitles = BootScene.Put<Text>("CameraUI/Subtitles");
		Scene.FindOrCreate<Assistant>().Init();
		// The listener is added after Init, so only dialogs raised from here on are recorded.
		_viewModel.DialogChanged.AddListener(OnDialogChanged);
		return data;
	}

	[Fact]
	public void PictureReadyPlaysTheTutorialIntroductionThenTheMapHintAsSubtitlesOncePerSession()
	{
		var data = StartAssistant(out var model);
		Logic.SelectComplexity(model, data, Complexity.Easy);
		model.UpdateState(ScenarioState.MetaStrategy);

		_viewModel.PictureReady.Invoke();
		Assert.False(_viewModel.IsTransitionAllowed);
		EngineLoop.RunSeconds(3);
		Assert.True(_subtitles.enabled);
		Assert.StartsWith("Welcome!", _subtitles.text);
		Assert.False(_viewModel.ShowTimeResource);
		Assert.False(_viewModel.ShowProteinResource);

		EngineLoop.RunSeconds(5);
		Assert.Equal("This is the map of the cell. Pick the next organelle.", _subtitles.text);
		// An interruption ends the line at once.
		_viewModel.InterruptionInput.Invoke();
		EngineLoop.RunSeconds(0.5f);
		Assert.False(_subtitles.enabled);
		Assert.True(_viewModel.IsTransitionAllowed);

		_viewModel.PictureReady.Invoke();
		EngineLoop.RunSeconds(8);
		// Four entries: the welcome text, null, the map hint, null; the second PictureReady adds
		// none, because the intro plays once per session.
		Assert.Equal(4, _shown.Count);
		Assert.Null(_shown[1]);
		Assert.Null(_shown[3]);
		Assert.True(_viewModel.IsTransitionAllowed);
	}

	[Fact]
	public void TutorialPlaysItsOwnLinesOnlyAndSetsTheTutorialHud()
	{
		var data = StartAssistant(out var model);
		Logic.SelectComplexity(model, data, Complexity.Easy);
		Assert.False(_viewModel.IsShopCloseable);

		_viewModel.AssistantEvent.Invoke(AssistantEvent.Win);
		_viewModel.AssistantEvent.Invoke(AssistantEvent.ShopClose);
		_viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnGolgi);
		_viewModel.AssistantEvent.Invoke(AssistantEvent.Racing0);
		EngineLoop.RunSeconds(15);

		// Only Win and ArrivingOnGolgi leave lines; ShopClose and Racing0 record nothing, Racing0
		// changing only the HUD.
		Assert.Equal(new[] { "Well done! Now try a harder level.", null, "Gather protein on the way.", null }, _shown);
		// Racing0 shows the protein counter only.
		Assert.True(_viewModel.ShowProteinResource);
		Assert.False(_viewModel.ShowTimeResource);
	}

	[Fact]
	public void FrequenciesAndOncePerUserDecideWhetherAnEventPlaysAgain()
	{
		var data = StartAssistant(out var model);
		// Pre-marking ArrivingOnGolgi as already played makes its once-per-user line skip.
		model.PersistentModel.PlayedAssistantEvents.Add(AssistantEvent.ArrivingOnGolgi);
		Logic.SelectComplexity(model, data, Complexity.Hard);
		EngineLoop.RunSeconds(1);

		_viewModel.AssistantEvent.Invoke(AssistantEvent.BeginRacing);
		_viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnGolgi);
		_viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnLysosome);
		EngineLoop.RunSeconds(12);
		// BeginRacing is on a 60 s cooldown; sys_meta_end_win has no frequency and plays every time.
		_viewModel.AssistantEvent.Invoke(AssistantEvent.BeginRacing);
		_viewModel.AssistantEvent.Invoke(AssistantEvent.sys_meta_end_win);
		EngineLoop.RunSeconds(5);
		_viewModel.AssistantEvent.Invoke(AssistantEvent.sys_meta_end_win);
		EngineLoop.RunSeconds(48);
		// Timeline: BeginRacing plays at t=1 s; the one at t=13 s falls inside its 60 s cooldown
		// and is skipped; this one at t=66 s is 65 s later and plays.
		_viewModel.AssistantEvent.Invoke(AssistantEvent.BeginRacing);
		EngineLoop.RunSeconds(6);

		// Nulls are dropped so only the played texts are compared.
		_shown.RemoveAll(s => s == null);
		Assert.Equal(new[] { "Choose where to go next.", "The lysosome digests waste.", "Victory!", "Victory!",
			"Choose where to go next." }, _shown);
		Assert.Contains(AssistantEvent.ArrivingOnLysosome, model.PersistentModel.PlayedAssistantEvents);
	}

	[Fact]
	public void DialogRunsFollowTheListOrderOrPickOneStopAtAnInterruptAndNeverPlayWhenDialogsAreOff()
	{
		var data = new StaticData();
		// Each dialog lasts 1 s, so a full A to C run fits inside Play's 4 s.
		foreach (var id in new[] { "A", "B", "C" })
			data.Dialogs.Add(new Dialog { Id = id, Duration = 1 });
		var model = new Model();
		_viewModel = new ViewModel();
		ActiveComponent.InitGeneralComponents(model, null, null, _viewModel, data);
		var dialogs = new GameObject("dialogs").AddComponent<DialogsController>();
		dialogs.Init();
		_viewModel.DialogChanged.AddListener(OnDialogIdChanged);
		void Play(string from, string to, DialogSequenceType type)
		{
			dialogs.StartCoroutine(dialogs.PlayFromToDialogs(from, to, type));
			EngineLoop.RunSeconds(4);
		}

		Play("A", "C", DialogSequenceType.PlayFull);
		// Ids change once per dialog, with a single null after the last.
		Assert.Equal(new[] { "A", "B", "C", null }, _shown);
		_shown.Clear();
		// An end before the start plays the start alone; an unknown start plays nothing.
		Play("C", "A", DialogSequenceType.PlayFull);
		Play("X", "B", DialogSequenceType.PlayFull);
		Assert.Equal(new[] { "C", null }, _shown);
		Assert.Contains("Warning: unable to find start dialog", Logs);
		_shown.Clear();
		Play("A", "C", DialogSequenceType.PlayRandomOne);
		// PlayRandomOne shows one id, then the closing null.
		Assert.Equal(2, _shown.Count);
		Assert.Contains(_shown[0], new[] { "A", "B", "C" });
		_shown.Clear();
		// An interrupt ends the run without showing the remaining lines.
		dialogs.StartCoroutine(dialogs.PlayFromToDialogs("A", "C"));
		EngineLoop.RunSeconds(0.3f);
		dialogs.TryToInterrupt();
		EngineLoop.RunSeconds(0.5f);
		Assert.Equal(new[] { "A", null }, _shown);
		Assert.False(dialogs.IsPlaying);
		_shown.Clear();
		model.DialogsIsOn = false;
		Play("A", "C", DialogSequenceType.PlayFull);
		Assert.Empty(_shown);
		Assert.False(dialogs.IsPlaying);
	}
}
