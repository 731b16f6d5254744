/*
 * Adds one logic event to a bare scene and boots Program for five frames. Each test then changes
 * the model and checks that the dialogs controller starts playing only once the event's condition
 * holds. Each test turns on one condition: the scenario state, the last segment score, or the star
 * count of a game result.
 */
using App.Controllers;
using App.Controllers.LogicEvents;
using App.Data;
using App.Models;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 11: the logic events of a scene play their dialogs once their conditions hold, in the game
/// as Program boots it (a bare scene: the boot stops at the missing Player rig, after the services).
/// </summary>
public class LogicEventsTests : GameTest
{
	static LogicEvent AddEvent(string dialog)
	{
		var ev = new GameObject("logic event").AddComponent<LogicEvent>();
		ev.StartDialog = dialog;
		ev.EndDialog = dialog;
		return ev;
	}

	/// <summary>
	/// Boots the real Program on a main camera, and the five frames let its startup run before the
	/// test goes on.
	/// </summary>
	static void Boot()
	{
		EngineLoop.CreateMainCamera();
		new GameObject("Program").AddComponent<Program>();
		EngineLoop.RunFrames(5);
	}

	static bool DialogsPlaying => Object.FindObjectOfType<DialogsController>().IsPlaying;

	[Fact]
	public void StateConditionPlaysTheEventsDialogsWhenTheStateComes()
	{
		var ev = AddEvent("MetagameStart_1");
		ev.StateCondition.Active = true;
		ev.StateCondition.StateRequired = ScenarioState.MetaStrategy;
		Boot();

		Assert.False(DialogsPlaying);
		ActiveComponent.Model.UpdateState(ScenarioState.MetaStrategy);
		EngineLoop.RunFrames(2);

		Assert.True(DialogsPlaying);
		// Once its dialogs have started, the event disables itself.
		Assert.False(ev.enabled);
	}

	[Fact]
	public void ScoreConditionIsCheckedWhenTheScoreChanges()
	{
		var ev = AddEvent("MetagameStart_1");
		ev.LastSegmentScoreCondition.Active = true;
		ev.LastSegmentScoreCondition.ScoreAtLastSegmentRequired = 5;
		Boot();

		// A score of 3 is below the required 5, so nothing plays yet.
		ActiveComponent.Model.ScoreValue = 3;
		EngineLoop.RunFrames(2);
		Assert.False(DialogsPlaying);

		ActiveComponent.Model.ScoreValue = 5;
		EngineLoop.RunFrames(2);
		Assert.True(DialogsPlaying);
	}

	[Fact]
	public void StarConditionIsCheckedWhenAGameResultComes()
	{
		var ev = AddEvent("MetagameStart_1");
		ev.StarCondition.Active = true;
		ev.StarCondition.MinStarCount = 2;
		ev.StarCondition.MaxStarCount = 3;
		Boot();

		// A score of 1 lies outside the 2-to-3 star range, while the 3 sent next lies inside it.
		ActiveComponent.Model.GameResultsCalculated.Invoke(new GameResults { IsWin = true, Score = 1 });
		EngineLoop.RunFrames(2);
		Assert.False(DialogsPlaying);

		ActiveComponent.Model.GameResultsCalculated.Invoke(new GameResults { IsWin = true, Score = 3 });
		EngineLoop.RunFrames(2);
		Assert.True(DialogsPlaying);
	}
}
