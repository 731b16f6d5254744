/*
 * These tests run the whole map state through a MetaGameController, in a scene built by
 * BuildMetaScene. OpenMap starts a Medium game, runs Init, Disable and Enable, waits five seconds,
 * and closes the opening shop. Each test then clicks node views with OnMouseDown and reads the
 * overtip's children by path. _done and _flights record StateDone and FlightToNewNodeStarted, so
 * the Go test can check that one flight starts, the racing step arrives about a second later, and
 * the state ends once.
 */
using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using App.Views.Meta;
using Unity.Components.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 19: a node's overtip, its Go button, and the racing step the map state hands on.
/// </summary>
public class NodeChoiceTests : GameTest
{
	/// <summary>
	/// Holds each controller that reports StateDone; only the map state is expected.
	/// </summary>
	readonly List<StateController> _done = new List<StateController>();
	/// <summary>
	/// Counts FlightToNewNodeStarted raises; one Go gives 1.
	/// </summary>
	int _flights;

	void OnStateDone(StateController s)
	{
		_done.Add(s);
	}

	void OnFlight()
	{
		_flights++;
	}

	/// <summary>The map state's scene (gaps.md §9 rows 7-10 and 18) with the overtip, whose object it returns.</summary>
	static GameObject BuildMetaScene()
	{
		MetaTreeTests.BuildMap();
		ShopTests.BuildShop();
		foreach (var side in new[] { "LeftCounter", "RightCounter" })
			BootScene.Put<Text>(side + "/Counter");
		BootScene.Put<EndGameView>("GameEndScreen");
		BootScene.Put<Button>("GameEndScreen/Button");
		BootScene.Put<Text>("GameEndScreen/Button/ButtonText");
		BootScene.Put<Text>("GameEndScreen/TitleText");
		BootScene.Put<Transform>("HelmetUI/Stars");

		// The overtip carries SphereCanvas and MetaObjectOvertip; its children are put by path
		// under "OgranelleOvertip".
		var overtip = new GameObject("OgranelleOvertip", typeof(SphereCanvas), typeof(MetaObjectOvertip));
		foreach (var text in new[] { "Name", "Virus", "Desc", "ItemLabel", "ItemDesc1", "ItemDesc2" })
			BootScene.Put<Text>("OgranelleOvertip/" + text);
		BootScene.Put<Button>("OgranelleOvertip/GoButtonSelect");
		// The Go button's object carries both a Button and a TargetedUI.
		BootScene.Put<TargetedUI>("OgranelleOvertip/GoButtonSelect");
		BootScene.Put<RectTransform>("OgranelleOvertip/Back");
		BootScene.Put<RectTransform>("OgranelleOvertip/BackSmall");
		return overtip;
	}

	/// <summary>Starts a Medium game in the map state and closes the shop it opens with.</summary>
	static MetaGameController OpenMap(out Model m, out ViewModel vm, out GameObject overtip)
	{
		MetaTreeTests.StartGame(Complexity.Medium, out m, out vm);
		overtip = BuildMetaScene();
		var meta = new GameObject("state").AddComponent<MetaGameController>();
		meta.Init();
		meta.Disable();
		meta.Enable();
		// Five seconds let the state start and open its shop; Item2/CloseButton closes the shop
		// before the map is used.
		EngineLoop.RunSeconds(5f);
		ShopTests.Click(GameObject.Find("ShopScreen"), "Item2/CloseButton");
		return meta;
	}

	[Fact]
	public void WithHeadAimTheOvertipStaysOpenWhileLookedAtAndClosesWhenTheHeadTurnsAway()
	{
		OpenMap(out var m, out var vm, out var overtip);
		overtip.transform.Find("Back").GetComponent<RectTransform>().sizeDelta = new Vector2(0.6f, 0.4f);
		// The head-aim mode is turned on after the map is open.
		vm.IsAimPresented = true;

		var next = m.MetaModel.Tree.NextFromRootNodes.Single();
		var head = Camera.main.transform;
		// The camera is turned to face the next node before the click, so the overtip opens while
		// looked at.
		head.rotation = Quaternion.LookRotation(vm.Nodes[next].transform.position - head.position);
		EngineLoop.Send(vm.Nodes[next].gameObject, "OnMouseDown");
		EngineLoop.RunSeconds(0.5f);
		Assert.True(overtip.activeSelf);
		Assert.Equal(next.MetaObject.Data.Name, overtip.transform.Find("Name").GetComponent<Text>().text);

		// A 60-degree yaw turns the head off the node, and a single frame must close the overtip.
		head.rotation = Quaternion.Euler(0f, 60f, 0f) * head.rotation;
		EngineLoop.Frame();
		Assert.False(overtip.activeSelf);
	}

	[Fact]
	public void GoOnTheOvertipOfANextNodePushesItsRacingStepAndEndsTheMapState()
	{
		var meta = OpenMap(out var m, out var vm, out var overtip);
		meta.StateDone.AddListener(OnStateDone);
		vm.FlightToNewNodeStarted.AddListener(OnFlight);
		var tree = m.MetaModel.Tree;

		// A node further on shows its overtip without the Go button.
		var far = tree.Rows[2][0];
		EngineLoop.Send(vm.Nodes[far].gameObject, "OnMouseDown");
		Assert.True(overtip.activeSelf);
		Assert.Equal(far.MetaObject.Data.Name, overtip.transform.Find("Name").GetComponent<Text>().text);
		Assert.False(overtip.transform.Find("GoButtonSelect").gameObject.activeSelf);
		Assert.True(overtip.transform.Find("BackSmall").gameObject.activeSelf);

		var next = tree.NextFromRootNodes.Single();
		EngineLoop.Send(vm.Nodes[next].gameObject, "OnMouseDown");
		// One frame lets the open overtip switch to the next node.
		EngineLoop.Frame();
		Assert.Equal(next.MetaObject.Data.Name, overtip.transform.Find("Name").GetComponent<Text>().text);
		Assert.True(overtip.transform.Find("GoButtonSelect").gameObject.activeSelf);
		ShopTests.Click(overtip, "GoButtonSelect");
		Assert.False(overtip.activeSelf);
		Assert.Equal(1, _flights);
		// Go only starts the flight; no step is pushed yet.
		Assert.Empty(m.GameplaySteps);

		// The step comes with the candidate, a second into the flight.
		EngineLoop.RunSeconds(1.1f);
		var step = Assert.Single(m.GameplaySteps);
		Assert.Same(next, m.MetaModel.RootCandidate);
		Assert.Same(next, step.Node);
		Assert.Same(tree.RootNode.Next.Single(b => b.Destination == next), step.Branch);
		// The racing difficulty is the chosen branch's P1. It is step 0 and not the final one.
		Assert.Equal(step.Branch.Data.P1, step.RacingParams.PathComplexity);
		Assert.Equal(0, step.RacingParams.StepNumber);
		Assert.False(step.RacingParams.IsFinal);
		Assert.Equal(new StateController[] { meta }, _done);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}

	[Fact]
	public void ANodePickedWhileAnItemFadesShowsItsFirstItemAndAFoggedOneItsUnknownItems()
	{
		OpenMap(out var m, out var vm, out var overtip);
		var tree = m.MetaModel.Tree;
		// One description may span both slots, so the two texts are joined before comparing.
		var slots = new[] { "ItemDesc1", "ItemDesc2" }.Select(n => overtip.transform.Find(n).GetComponent<Text>()).ToArray();
		var next = tree.NextFromRootNodes.Single();
		var far = tree.Rows[2][0];

		EngineLoop.Send(vm.Nodes[far].gameObject, "OnMouseDown");
		EngineLoop.RunSeconds(0.5f);
		EngineLoop.Send(vm.Nodes[next].gameObject, "OnMouseDown");
		EngineLoop.RunSeconds(1.2f);
		// After 1.2 seconds on the next node, the joined slots show the formatted description of
		// its first item.
		Assert.Equal(Logic.GetFormattedDescriptionGame(next.MetaObject.Data.Items[0], m), slots[0].text + slots[1].text);

		// The next item is fading in when a fogged node, whose items are unknown, is picked.
		EngineLoop.RunSeconds(2.3f);
		// Fog is set on the model directly, so the overtip must read it when the node is picked.
		far.MetaObject.WithFog = true;
		EngineLoop.Send(vm.Nodes[far].gameObject, "OnMouseDown");
		EngineLoop.RunSeconds(1.5f);
		// A fogged node's name shows as "Unknown".
		Assert.Equal("Unknown", overtip.transform.Find("Name").GetComponent<Text>().text);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}
}
