using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Data;
using App.Models;
using App.Stats;
using Newtonsoft.Json.Linq;
using Unity.Components.Scene;
using Xunit;

/// <summary>
/// Job 10: AnalyticsController sends its events through the engine's Analytics, which the stand-in logs:
/// it hears the model's events and sends the game-result event.
/// </summary>
public class AnalyticsTests : GameTest
{
	[Fact]
	public void ComplexityChoiceReachesAnalyticsWithTheSetAlreadyChosen()
	{
		var data = ComplexEffectsTests.StartGame(out var model, out _);
		Scene.FindOrCreate<AnalyticsController>().Init();

		// Heard without a chosen set, the event cannot be described: that shows the controller listens.
		model.ComplexitySelectedEvent.Invoke();
		Assert.Single(Logs, l => l.Contains("AnalyticsController.OnComplexitySelected failed"));

		Logic.SelectComplexity(model, data, Complexity.Hard);
		Assert.Single(Logs, l => l.Contains("AnalyticsController.OnComplexitySelected failed"));
		Assert.Contains("Log: analytics: Design:Complexity:Hard value=1", Logs);
	}

	static GameStep Step(MetaObjectType target, int score, params ItemType[] items)
	{
		var result = new RacingResult
		{
			Score = score,
			Items = items,
			MetaObject = new MetaObject { Data = new MetaObjectData { Type = target } },
		};
		return new GameStep { RacingResult = result, RacingParams = new RacingParams() };
	}

	[Fact]
	public void GameResultEventListsTheStepsOldestFirstAndIsSentEvenWhenStatsFail()
	{
		var steps = new Stack<GameStep>();
		var first = Step(MetaObjectType.Golgi, 2, ItemType.RevealFog);
		first.NodeWithFog = true;
		steps.Push(first);
		var last = Step(MetaObjectType.Nucleus, 3);
		last.Branch = new Branch(null, null);
		last.Branch.Data.P1 = 60;
		steps.Push(last);

		AnalyticsController.RegisterGameResult(new GameResults { IsWin = true, Score = 3 }, steps);

		var line = Logs.Single(l => l.StartsWith("Log: GameResult:win:"));
		var stats = (JArray)JObject.Parse(line.Substring("Log: GameResult:win:".Length))["steps"];
		Assert.Equal(new[] { 1, 2 }, stats.Select(s => (int)s["number"]));
		Assert.Equal("Golgi", (string)stats[0]["target"]);
		Assert.Equal(-1, (int)stats[0]["roadP1"]);
		Assert.Equal(1, (int)stats[0]["fog"]);
		Assert.Equal("RevealFog", (string)stats[0]["items"][0]);
		Assert.Equal("Nucleus", (string)stats[1]["target"]);
		Assert.Equal(60, (int)stats[1]["roadP1"]);
		Assert.Equal(3, (int)stats[1]["score"]);

		// A result without its items list breaks the stats; the event still goes, without them.
		steps.Peek().RacingResult.Items = null;
		AnalyticsController.RegisterGameResult(new GameResults(), steps);
		Assert.Contains(Logs, l => l.StartsWith("Error: while gathering stats"));
		Assert.Contains("Log: GameResult:def:", Logs);
	}
}
