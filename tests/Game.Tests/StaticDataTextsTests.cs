using System;
using App.Data;
using Localization;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 5: Program.LoadStaticData reads data.json into StaticData, whose lookups join sets, items,
/// dialogs, carousels and assistant actions, and sets the handler TextResources.GetString reads through.
/// </summary>
public class StaticDataTextsTests : GameTest
{
	[Fact]
	public void LoadedDataAnswersEveryLookupAndTextsComeThroughTheHandler()
	{
		var data = Program.LoadStaticData();

		foreach (Complexity c in Enum.GetValues(typeof(Complexity)))
		{
			var set = data.GetSet(c);
			Assert.Equal(c, set.Complexity);
			Assert.Equal(set.TreeParamsName, set.TreeParams.Name);
			Assert.Equal(set.RacingParamsName, set.RacingParams.Name);
			Assert.Equal(set.RacingParamsName, set.RacingObjectDistribution.Name);
		}
		Assert.Equal(ItemType.FinalShield, data.GetItemData(ItemType.FinalShield).Type);
		// "FinalShield,EasyFinalRoads" resolves to the two item rows.
		var centrosome = data.GetMetaObjectData(MetaObjectType.Centrosome);
		Assert.Equal(new[] { data.GetItemData(ItemType.FinalShield), data.GetItemData(ItemType.EasyFinalRoads) }, centrosome.Items);
		Assert.True(data.TryGetDialog("INTRODUCTION_1", out var dialog));
		Assert.Equal("Introduction_1", dialog.Id);
		Assert.False(data.TryGetDialog("nope", out _));
		Assert.Equal("intro_1,intro_2,intro_3", data.GetCarouselItem(CarouselType.Intro).Slides);
		Assert.Equal(DialogSequenceFreq.Cooldown, data.GetAssistantAction(AssistantEvent.BeginRacing).PlayFreq);
		Assert.Null(data.GetAssistantAction(AssistantEvent.None));
		Assert.Equal("star3_1", data.GetRandomStarText(3));

		// Keys are case-insensitive; a missing key gives the key back and a warning.
		Assert.Equal("Tutorial", TextResources.GetString("EASY_complexity"));
		Assert.Equal("No_Such_Text", TextResources.GetString("No_Such_Text"));
		Assert.Contains("Warning: text 'no_such_text' not found", Logs);
	}

	[Fact]
	public void SceneParamsOverrideTheSheetParamsOfTheSameName()
	{
		var holder = new GameObject("params").AddComponent<RacingGenerationParamsHolder>();
		holder.Params = new RacingGenerationParams { Name = "Hard" };

		var data = Program.LoadStaticData();

		Assert.Same(holder.Params, data.GetSet(Complexity.Hard).RacingParams);
		Assert.NotSame(holder.Params, data.GetSet(Complexity.Medium).RacingParams);
	}
}
