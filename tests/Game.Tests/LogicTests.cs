/*
 * Checks the rules of Logic against the static data that Program loads and against fresh models,
 * with no scene. Tests move a model through level choice, tree growth using the MetaTreeTests
 * helpers, purchases and item effects, racing results and final scoring. Each rule's answer is
 * asserted at every step. Items are given through Own, which adds them with Logic.AddItem, and
 * racing steps are given through Step.
 */
using System;
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using UnityEngine;
using Xunit;

/// <summary>The game rules (App.Controllers.Logic) on the static data the game loads and real models.</summary>
public class LogicTests : GameTest
{
	/// <summary>
	/// Wraps the item's static data in a new Item and adds it with Logic.AddItem, returning it so
	/// tests can read its Data.Value or WasApplied.
	/// </summary>
	static Item Own(Model m, StaticData sd, ItemType type)
	{
		var item = new Item { Data = sd.GetItemData(type) };
		Logic.AddItem(m, item);
		return item;
	}

	/// <summary>
	/// Builds a gameplay step whose racing result is already applied, so it counts toward the game
	/// end and the final score.
	/// </summary>
	static GameStep Step(bool final, int score)
	{
		return new GameStep { RacingParams = new RacingParams { IsFinal = final }, RacingResult = new RacingResult { Score = score, WasApplied = true } };
	}

	[Fact]
	public void LevelsUnlockInOrderAndTheEasyLevelPlaysAsTheTutorial()
	{
		var sd = Program.LoadStaticData();
		var m = new Model();

		// Easy is open at once, each next level once the one before has stars, a level without data never.
		Assert.True(Logic.IsComplexityAvailable(m, Complexity.Easy, sd));
		// Medium stays closed until Easy holds a star.
		Assert.False(Logic.IsComplexityAvailable(m, Complexity.Medium, sd));
		m.PersistentModel.StarsHistory[Complexity.Easy] = 1;
		Assert.True(Logic.IsComplexityAvailable(m, Complexity.Medium, sd));
		Assert.False(Logic.IsComplexityAvailable(m, Complexity.Hard, sd));
		m.PersistentModel.StarsHistory[Complexity.Hard] = 2;
		sd.ComplexitySets.Remove(sd.GetSet(Complexity.Extreme));
		// Hard has stars, yet Extreme reports closed once its set is removed from the static data.
		Assert.False(Logic.IsComplexityAvailable(m, Complexity.Extreme, sd));

		m.InstanceModel.LaunchNumber = 1;
		m.PersistentModel.LaunchNumber = 1;
		// With both launch numbers at 1 this is the first launch and not a restart; at 2 it is the
		// reverse.
		Assert.False(Logic.IsRestarted(m));
		Assert.True(Logic.IsFirstLaunchEver(m));
		m.InstanceModel.LaunchNumber = 2;
		m.PersistentModel.LaunchNumber = 2;
		Assert.True(Logic.IsRestarted(m));
		Assert.False(Logic.IsFirstLaunchEver(m));

		// No level chosen yet (carousels in the start menu ask): no tutorial.
		Assert.False(Logic.IsTutorial(m));
		Assert.False(Logic.IsMetaGameTutorialRow(m, 2));

		var selected = 0;
		Action onSelected = () => selected++;
		m.ComplexitySelectedEvent.AddListener(onSelected);
		Logic.SelectComplexity(m, sd, Complexity.Easy);
		Assert.Same(sd.GetSet(Complexity.Easy), m.ComplexitySet);
		Assert.Equal(1, selected);
		// The map ends the game when no outrun time is left: the level's start time is given.
		Assert.Equal(sd.GetSet(Complexity.Easy).StartTime, m.Resources.Time);

		Assert.True(Logic.IsTutorial(m));
		Assert.False(Logic.IsMedium(m));
		Assert.True(Logic.IsMetaGameTutorial(m));
		Assert.True(Logic.IsFogGenerationDisabled(m));
		Assert.True(Logic.IsVirusGenerationDisabled(m, sd));
		Assert.True(Logic.IsMetaGameTutorialRow(m, 2));
		Assert.False(Logic.IsMetaGameTutorialRow(m, 3));
		// Every fixed tutorial object type must have meta object data in the loaded static data.
		foreach (var type in Logic.GetMetaGameTutorialRow())
			Assert.NotNull(sd.GetMetaObjectData(type));
		// The shop stays hidden until the first gameplay step; the first step is the racing
		// tutorial and the second is the racing control tutorial.
		Assert.True(Logic.IsShopHidden(m));
		m.GameplaySteps.Push(new GameStep());
		Assert.False(Logic.IsShopHidden(m));
		Assert.True(Logic.IsRacingTutorial(m));
		Assert.False(Logic.IsRacingControlTutorial(m));
		Assert.False(Logic.IsShootingTutorial(m)); // Easy racings spawn no projectiles
		m.GameplaySteps.Push(new GameStep());
		Assert.False(Logic.IsRacingTutorial(m));
		Assert.True(Logic.IsRacingControlTutorial(m));

		var medium = new Model();
		Logic.SelectComplexity(medium, sd, Complexity.Medium);
		Assert.False(Logic.IsTutorial(medium));
		Assert.True(Logic.IsMedium(medium));
		Assert.False(Logic.IsShopHidden(medium));
		Assert.False(Logic.IsFogGenerationDisabled(medium));
		Assert.False(Logic.IsVirusGenerationDisabled(medium, sd));
		medium.GameplaySteps.Push(new GameStep());
		Assert.False(Logic.IsRacingTutorial(medium));

		// Hard racings spawn projectiles: its first racing teaches shooting, the second does not.
		var hard = new Model();
		Logic.SelectComplexity(hard, sd, Complexity.Hard);
		hard.GameplaySteps.Push(new GameStep());
		Assert.True(Logic.IsShootingTutorial(hard));
		hard.GameplaySteps.Push(new GameStep());
		Assert.False(Logic.IsShootingTutorial(hard));

		Assert.False(Logic.IsCarouselItemInteractible(null));
		Assert.False(Logic.IsCarouselItemInteractible(sd.GetCarouselItem(CarouselType.Start)));
		Assert.True(Logic.IsCarouselItemInteractible(sd.GetCarouselItem(CarouselType.Intro)));
		GC.KeepAlive(onSelected);
	}

	[Fact]
	public void TheMapGrowsToOneNucleusWhoseRoadsTakeTheGradedFinalPathValue()
	{
		var sd = MetaTreeTests.StartGame(Complexity.Medium, out var m, out _);
		var p = m.ComplexitySet.TreeParams;
		var tree = MetaTreeTests.GrowTree(m);

		// The final node is the one of the last row.
		var last = tree.Rows.Count - 1;
		var nucleus = Logic.GetFinalNode(tree);
		Assert.Same(tree.Rows[last][0], nucleus);
		Assert.True(Logic.IsFinal(nucleus.MetaObject));
		Assert.False(Logic.IsFinal(tree.Rows[last - 1][0].MetaObject));
		var nucleusRow = tree.Rows[last];
		// Without its last row the tree has no final node and GetFinalNode returns null; the row
		// is put back for the checks that follow.
		tree.Rows.RemoveAt(last);
		Assert.Null(Logic.GetFinalNode(tree));
		tree.Rows.Add(nucleusRow);

		// Medium roads into the nucleus are medium (30); only they are final branches.
		Assert.NotEmpty(nucleus.FromOthers);
		foreach (var b in nucleus.FromOthers)
		{
			Assert.Equal(30, b.Data.P1);
			Assert.True(Logic.IsFinal(b));
		}
		// An incoming branch of row 2 is not a final branch, and a null branch is not final
		// either.
		Assert.False(Logic.IsFinal(tree.Rows[2][0].FromOthers[0]));
		Assert.False(Logic.IsFinal((Branch)null));

		// With the root on the row before the nucleus the game is on its last step; two rows back
		// it is not.
		MetaTreeGenerator.UpdateRootNode(tree, tree.Rows[last - 1][0]);
		Assert.True(Logic.IsOnLastStep(tree));
		MetaTreeGenerator.UpdateRootNode(tree, tree.Rows[last - 2][0]);
		Assert.False(Logic.IsOnLastStep(tree));

		// A tree of 3 total rows counts as small, and one of 4 does not.
		tree.Data.TotalRows = 4;
		Assert.False(Logic.IsSmallTree(tree));
		tree.Data.TotalRows = 3;
		Assert.True(Logic.IsSmallTree(tree));

		// Grades 0/30/60 only; each EasyFinalRoads item lowers the value by its Value (30).
		var hard = sd.GetSet(Complexity.Hard).TreeParams;
		Assert.Equal(60, Logic.GetFinalPathValue(m, hard));
		Own(m, sd, ItemType.EasyFinalRoads);
		// Traced: Hard's 60 less one EasyFinalRoads Value of 30 gives 30; Medium's 30 less 30
		// gives 0; 89 less 30 is 59, which is not a grade and falls to 30.
		Assert.Equal(30, Logic.GetFinalPathValue(m, hard));
		Assert.Equal(0, Logic.GetFinalPathValue(m, p));
		Assert.Equal(30, Logic.GetFinalPathValue(m, new TreeGenerationParams { FinalPathValue = 89 }));

		var mo = tree.Rows[2][0].MetaObject;
		// K1 is the object's own K1 until an IncreaseObjectWeight item is owned, which adds its
		// Value.
		Assert.Equal(mo.K1, Logic.GetK1(m, sd, mo));
		var weight = Own(m, sd, ItemType.IncreaseObjectWeight);
		Assert.Equal(mo.K1 + weight.Data.Value, Logic.GetK1(m, sd, mo));

		// The tutorial's row 2 holds the fixed tutorial objects from the left.
		MetaTreeTests.StartGame(Complexity.Easy, out var tutorial, out _);
		var row2 = MetaTreeTests.GrowTree(tutorial).Rows[2];
		var types = Logic.GetMetaGameTutorialRow();
		for (int i = 0; i < types.Length && i < row2.Count; i++)
			Assert.Equal(types[i], row2[i].MetaObject.Data.Type);
	}

	[Fact]
	public void PurchasesPayOnePriceAndItemsActThroughTheModelAndViewModel()
	{
		var sd = MetaTreeTests.StartGame(Complexity.Medium, out var m, out var vm);
		var tree = MetaTreeTests.GrowTree(m);
		var r = m.Resources;
		// Clearing and then adding leaves 10 points and 6 time, enough for the speed item only.
		r.Clear();
		r.Add(10, 6, "test");
		var speed = sd.GetItemData(ItemType.IncreaseAverageSpeed); // 10 points
		var shield = sd.GetItemData(ItemType.FinalShield);         // 20 points
		var reveal = sd.GetItemData(ItemType.RevealFog);           // 5 time

		Assert.True(Logic.IsPurchasePossible(r, speed));
		Assert.False(Logic.IsPurchasePossible(r, shield));
		// A refused purchase takes nothing, so points stay at 10.
		Assert.False(Logic.Purchase(r, shield, "test"));
		Assert.Equal(10f, r.Points);
		Assert.True(Logic.Purchase(r, speed, "test"));
		Assert.Equal(0f, r.Points);
		Assert.Equal(6f, r.Time);
		// Reveal costs 5 time, taking 6 down to 1.
		Assert.True(Logic.Purchase(r, reveal, "test"));
		Assert.Equal(1f, r.Time);
		// Paying all the outrun time left would end the game: not possible.
		r.Add(0, 4, "test");
		// Adding 4 makes the time 5, equal to the reveal price, so the purchase is refused.
		Assert.False(Logic.IsPurchasePossible(r, reveal));
		// A withdrawal of -10 time from 5 leaves exactly 0, not a negative time.
		Logic.Withdraw(r, 0, -10, "virus");
		Assert.Equal(0f, r.Time);

		// The description fills the item's value into its text, here a speed bonus of 2 m/s.
		Assert.Equal("Average racing speed +2 m/s", Logic.GetFormattedDescriptionGame(speed, m));

		var fogCleared = 0;
		var redrawObjects = 0;
		var redrawRoads = 0;
		Action onFog = () => fogCleared++;
		Action onObjects = () => redrawObjects++;
		Action onRoads = () => redrawRoads++;
		vm.FogCleared.AddListener(onFog);
		vm.RedrawMetaObjectRequest.AddListener(onObjects);
		vm.RedrawFinalRoadsRequest.AddListener(onRoads);

		var speedItem = Own(m, sd, ItemType.IncreaseAverageSpeed);
		Own(m, sd, ItemType.IncreaseAverageSpeed);
		Assert.Equal(2, m.ItemsCount[ItemType.IncreaseAverageSpeed]);
		Assert.Equal(2, m.Items.Count);
		// A lasting effect does nothing at purchase.
		Logic.ApplyItem(m, vm, speedItem, sd);
		Assert.False(speedItem.WasApplied);
		Assert.Equal(0, fogCleared + redrawObjects + redrawRoads);

		var fogged = tree.Rows[3][0].MetaObject;
		fogged.WithFog = true;
		Assert.True(Logic.IsFogVisible(m, tree.Rows[3][0]));
		var revealItem = Own(m, sd, ItemType.RevealFog);
		// Applying RevealFog marks the item used, clears fog on every node, and raises FogCleared
		// and RedrawMetaObjectRequest once each, but not the roads redraw.
		Logic.ApplyItem(m, vm, revealItem, sd);
		Assert.True(revealItem.WasApplied);
		foreach (var row in tree.Rows)
			Assert.All(row, n => Assert.False(n.MetaObject.WithFog));
		Assert.Equal(1, fogCleared);
		Assert.Equal(1, redrawObjects);
		Assert.Equal(0, redrawRoads);
		fogged.WithFog = true; // fog met later is seen through
		Assert.False(Logic.IsFogVisible(m, tree.Rows[3][0]));

		var nucleus = Logic.GetFinalNode(tree);
		Assert.Equal(30, nucleus.FromOthers[0].Data.P1);
		// EasyFinalRoads on Medium drops each road into the nucleus from 30 to 0 and asks only for
		// a roads redraw.
		Logic.ApplyItem(m, vm, Own(m, sd, ItemType.EasyFinalRoads), sd);
		Assert.All(nucleus.FromOthers, b => Assert.Equal(0, b.Data.P1));
		Assert.Equal(1, redrawRoads);
		Assert.Equal(1, fogCleared);

		// The shield absorbs one gate hit, on the final racing only.
		var final = new RacingParams { IsFinal = true };
		// Traced: with no shield the result is false; a shield on a non-final racing gives false;
		// on the final racing the shield absorbs the hit and is marked used, so the next hit is
		// not absorbed.
		Assert.False(Logic.TryToHandleCollisionWithShield(m, final));
		var shieldItem = Own(m, sd, ItemType.FinalShield);
		Assert.False(Logic.TryToHandleCollisionWithShield(m, new RacingParams()));
		Assert.True(Logic.TryToHandleCollisionWithShield(m, final));
		Assert.True(shieldItem.WasApplied);
		Assert.False(Logic.TryToHandleCollisionWithShield(m, final));
		GC.KeepAlive(onFog);
		GC.KeepAlive(onObjects);
		GC.KeepAlive(onRoads);
	}

	[Fact]
	public void TheGameIsWonByAnAppliedFinalRacingAndScoredFromTheRacingScores()
	{
		var sd = Program.LoadStaticData();
		var m = new Model();
		Logic.SelectComplexity(m, sd, Complexity.Medium);

		// The game ends only with a final step whose result is applied; earlier steps and an
		// unapplied final leave it running.
		Assert.False(Logic.IsGameEnded(m));
		m.GameplaySteps.Push(Step(false, 3));
		m.GameplaySteps.Push(Step(false, 1));
		Assert.False(Logic.IsGameEnded(m));
		var final = Step(true, 3);
		final.RacingResult.WasApplied = false;
		m.GameplaySteps.Push(final);
		Assert.False(Logic.IsGameEnded(m));
		Logic.ApplyRacingResults(m, final.RacingResult);
		Assert.True(Logic.IsGameEnded(m));
		Assert.False(Logic.IsGameFailed(m.Resources));

		// Mean of 3, 1 and 3 rounds to 2; of 2, 3 and 3 to 3.
		Assert.Equal(2, Logic.CalculateFinalScore(m));
		// The mean 8 / 3, about 2.67, rounds up to 3 here, while 7 / 3 above, about 2.33, rounds
		// down to 2.
		var other = new Model();
		other.GameplaySteps.Push(Step(false, 2));
		other.GameplaySteps.Push(Step(false, 3));
		other.GameplaySteps.Push(Step(true, 3));
		Assert.Equal(3, Logic.CalculateFinalScore(other));

		// Out of outrun time after the final racing: failed, and ended all the same.
		m.Resources.Clear();
		// Clearing the resources leaves no time, which fails the game, and IsGameEnded still holds
		// through the applied final step.
		Assert.True(Logic.IsGameFailed(m.Resources));
		Assert.True(Logic.IsGameEnded(m));

		// Medium racing: K 10 per fail, S1 30, S2 60 on the percent of bonuses gathered.
		var rp = sd.GetSet(Complexity.Medium).RacingParams;
		// Traced: 6 of 10 bonuses is 60 percent, which reaches S2 for 3; one fail takes K 10 off,
		// leaving 50, for 2; 30 percent reaches S1 for 2; 20 percent reaches neither for 1; with
		// no bonuses at all the score is 3.
		Assert.Equal(3, Logic.CalculateRacingScore(0, 6, 10, rp));
		Assert.Equal(2, Logic.CalculateRacingScore(1, 6, 10, rp));
		Assert.Equal(2, Logic.CalculateRacingScore(0, 3, 10, rp));
		Assert.Equal(1, Logic.CalculateRacingScore(0, 2, 10, rp));
		Assert.Equal(3, Logic.CalculateRacingScore(0, 0, 0, rp));
	}

	[Fact]
	public void RacingReadsItsBonusesFromOwnedItemsAndUsesUpTheVirusWaveItem()
	{
		var sd = Program.LoadStaticData();

		// The debug start races with a bare model.
		var bare = new Model();
		// A model with no steps is not in a final racing, has the virus active, and gets no item
		// bonuses.
		Assert.False(Logic.IsFinalRacing(bare));
		Assert.True(Logic.IsVirusActiveInRacing(bare));
		Assert.Equal(0f, Logic.GetAverageSpeedBonus(bare));
		Assert.Equal(0f, Logic.GetObstacleDecreaseDiscount(bare));
		Assert.Equal(0f, Logic.GetSpeedIncreaseOnPoints(bare));

		var m = new Model();
		m.GameplaySteps.Push(Step(false, 0));
		Assert.False(Logic.IsFinalRacing(m));
		m.GameplaySteps.Push(Step(true, 0));
		Assert.True(Logic.IsFinalRacing(m));

		var speed = Own(m, sd, ItemType.IncreaseAverageSpeed);
		var obstacle = Own(m, sd, ItemType.DecreaseObstacleSlowdown);
		var points = Own(m, sd, ItemType.IncreaseSpeedOnPoints);
		// Each bonus is the Value of the owned item of its type, and a second speed item doubles
		// it.
		Assert.Equal(speed.Data.Value, Logic.GetAverageSpeedBonus(m));
		Assert.Equal(obstacle.Data.Value, Logic.GetObstacleDecreaseDiscount(m));
		Assert.Equal(points.Data.Value, Logic.GetSpeedIncreaseOnPoints(m));
		Own(m, sd, ItemType.IncreaseAverageSpeed);
		Assert.Equal(2 * speed.Data.Value, Logic.GetAverageSpeedBonus(m));

		var wave = Own(m, sd, ItemType.DisableVirusWave);
		Assert.False(Logic.IsVirusActiveInRacing(m));
		var result = new RacingResult();
		// Applying any racing result marks it applied and uses up the DisableVirusWave item, so
		// the virus is active again.
		Logic.ApplyRacingResults(m, result);
		Assert.True(result.WasApplied);
		Assert.True(wave.WasApplied);
		Assert.True(Logic.IsVirusActiveInRacing(m));

		// Medium: FailObjectSpeed 13 plus 0.25 per step.
		Assert.Equal(14f, Logic.GetFailObjectSpeed(new RacingParams { StepNumber = 4 }, sd.GetSet(Complexity.Medium).RacingParams));
	}
}
