/*
 * These tests start the map through the MetaTreeTests helpers and let EngineLoop run simulated
 * seconds. AssertDrawn then compares the drawn node views and roads against the model's tree. The
 * first test walks the map until a fogged node is in reach. It arrives on that node with a pushed
 * gameplay step and a virus, and counts the view model's FeedbackRequest and NewRootDrawed events
 * in _feedback and _drawn. The other tests apply bought items, click a node when no overtip
 * exists, and lay out a tree whose root is past its first row.
 */
using System.Collections.Generic;
using System.Linq;
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using App.Views.Meta;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 18: the map draws a view per node and a road per branch, and arriving on a node plays its effects.
/// </summary>
public class MetaMapDrawTests : GameTest
{
	/// <summary>
	/// Holds each feedback the view model requests; the arrival test expects exactly one Negative.
	/// </summary>
	readonly List<ScreenFeedback> _feedback = new List<ScreenFeedback>();
	/// <summary>
	/// Counts NewRootDrawed raises; one arrival must give exactly 1.
	/// </summary>
	int _drawn;

	void OnFeedback(ScreenFeedback f)
	{
		_feedback.Add(f);
	}

	void OnNewRootDrawed()
	{
		_drawn++;
	}

	/// <summary>The status track of gaps.md §9 row 8: a marker between Point0 and Point1.</summary>
	static MetaStatusView BuildStatus()
	{
		var root = new GameObject("MetaStatus");
		BootScene.Put<Text>("MetaStatus/Status");
		BootScene.Put<RectTransform>("MetaStatus/Point0");
		// Point0 stays at the origin and Point1 is 600 units along x, so the track has a length.
		BootScene.Put<RectTransform>("MetaStatus/Point1").anchoredPosition3D = new Vector3(600, 0, 0);
		foreach (var path in new[] { "Owned/OwnedItem", "CurrentItem", "Pendings/PendingItem", "Viruses/Virus" })
			BootScene.Put<Image>("MetaStatus/" + path);
		return root.AddComponent<MetaStatusView>();
	}

	/// <summary>Every node from the root's row on has a view, every branch among them a road graded by its P1.</summary>
	static void AssertDrawn(MetaTree tree, MetaTreeView view, ViewModel vm)
	{
		// Rows before the root's row are skipped. Comparing sorted Ids fails on a missing view or
		// an extra one, whatever order the dictionary holds.
		var nodes = tree.Rows.Skip(tree.RootNodeLineIndex).SelectMany(r => r).ToList();
		Assert.Equal(nodes.Select(n => n.Id).OrderBy(i => i), vm.Nodes.Keys.Select(n => n.Id).OrderBy(i => i));
		var lines = view.Root.Find("LinesRoot").GetComponentsInChildren<ScaledLineOr>();
		var branches = nodes.SelectMany(n => n.Next).ToList();
		// Equal counts, together with Assert.Single for each branch, mean every branch has exactly
		// one road and no road is left over.
		Assert.Equal(branches.Count, lines.Length);
		foreach (var b in branches)
		{
			// A road belongs to a branch when its S and E are the RoadsAnchor of the start view
			// and the destination view.
			var line = Assert.Single(lines, l => l.S == vm.Nodes[b.Start].RoadsAnchor && l.E == vm.Nodes[b.Destination].RoadsAnchor);
			// For example, a P1 of 29 gives easy, 45 gives medium, and 60 gives hard.
			var grade = b.Data.P1 < 30 ? "easy" : b.Data.P1 < 60 ? "medium" : "hard";
			Assert.Equal(grade, line.GetComponent<MeshRenderer>().sharedMaterial.name);
		}
		// The root is where the player is: it can't be picked.
		Assert.Null(vm.Nodes[tree.RootNode].GetComponent<ClickableObject>());
		Assert.All(nodes.Where(n => n != tree.RootNode), n => Assert.NotNull(vm.Nodes[n].GetComponent<ClickableObject>()));
	}

	[Fact]
	public void MapDrawsNodesAndRoadsAndArrivalOnAFoggedVirusNodePlaysItsEffects()
	{
		MetaTreeTests.StartGame(Complexity.Hard, out var m, out var vm);
		var p = m.ComplexitySet.TreeParams;
		var view = MetaTreeTests.BuildMap();
		var status = BuildStatus();
		var c = MetaTreeTests.StartMap();
		var tree = m.MetaModel.Tree;
		AssertDrawn(tree, view, vm);

		// Hard has a row with double fog: walk until a fogged node is built, then to the node before it.
		Node target;
		// Each Visit moves the root to the first next node and builds one more row, so Rows.Last()
		// is the newest row; the loop stops once that row has a fogged node.
		while ((target = tree.Rows.Last().FirstOrDefault(n => n.MetaObject.WithFog)) == null)
			MetaTreeTests.Visit(c, view, tree.NextFromRootNodes[0]);
		// Moving onto the next node that branches into target puts target one row ahead, where it
		// can be picked.
		MetaTreeTests.Visit(c, view, tree.NextFromRootNodes.First(n => n.Next.Any(b => b.Destination == target)));
		AssertDrawn(tree, view, vm);
		var targetView = vm.Nodes[target];
		// The fog is kept so it can be checked later: Unity's == null is true once the object is
		// destroyed.
		var fog = targetView.Fog;
		Assert.NotNull(fog);
		Assert.False(targetView.Object.activeSelf);

		// Back from a racing (a step is on the model) onto the fogged node, which also has a virus.
		m.GameplaySteps.Push(new GameStep());
		target.MetaObject.WithVirus = true;
		var time = m.Resources.Time;
		vm.FeedbackRequest.AddListener(OnFeedback);
		vm.NewRootDrawed.AddListener(OnNewRootDrawed);
		view.NodeSelected.Invoke(target);
		EngineLoop.RunSeconds(1.1f);
		c.Disable();
		c.Enable();
		// The virus costs exactly OutrunTimeDecreaseOnVirusObject of the time read before the
		// arrival.
		Assert.Equal(time - p.OutrunTimeDecreaseOnVirusObject, m.Resources.Time);
		Assert.False(target.MetaObject.WithFog);
		Assert.True(target.MetaObject.WasWithFog);
		// Clicks stay off while the arrival effects play.
		Assert.False(ClickableObject.IsActive);

		EngineLoop.RunSeconds(2.5f);
		Assert.True(fog == null);
		Assert.True(targetView.Object.activeSelf);
		Assert.Equal("virus", targetView.transform.Find("dots").GetComponent<MeshRenderer>().sharedMaterial.name);
		Assert.NotNull(GameObject.Find("explosion(Clone)"));
		Assert.Equal(new[] { ScreenFeedback.Negative }, _feedback);
		EngineLoop.RunSeconds(2f);
		Assert.True(status.IsEnabled);

		EngineLoop.RunSeconds(12f);
		// The row is shown 1-based against MaxRows: a root on row 4 with 10 rows reads "5/10".
		Assert.Equal($"{tree.RootNodeLineIndex + 1}/{p.MaxRows}", status.transform.Find("Status").GetComponent<Text>().text);
		Assert.False(status.IsEnabled);
		Assert.Equal(1, _drawn);
		Assert.True(ClickableObject.IsActive);
		AssertDrawn(tree, view, vm);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}

	static List<ScaledLineOr> RoadsInto(MetaTreeView view, NodeView target)
	{
		// Only roads ending at the target's RoadsAnchor count, which is one per branch into it.
		return view.Root.Find("LinesRoot").GetComponentsInChildren<ScaledLineOr>().Where(l => l.E == target.RoadsAnchor).ToList();
	}

	[Fact]
	public void BoughtItemsRedrawTheMapTheMarkerLiftsDrawnFogThePoreKeyEasesTheNucleusRoads()
	{
		var sd = MetaTreeTests.StartGame(Complexity.Hard, out var m, out var vm);
		// A chance of 1 fogs the standard objects, so fogged views exist for RevealFog to lift;
		// Assert.NotEmpty checks this.
		m.ComplexitySet.TreeParams.FogChanceOnStandardObject = 1;
		var view = MetaTreeTests.BuildMap();
		var c = MetaTreeTests.StartMap();
		var tree = m.MetaModel.Tree;
		while (Logic.GetFinalNode(tree) == null)
			MetaTreeTests.Visit(c, view, tree.NextFromRootNodes[0]);
		var fogged = vm.Nodes.Values.Where(v => v.Fog != null).ToList();
		// The fogs are kept apart from their views because a destroyed fog compares equal to null.
		var fogs = fogged.Select(v => v.Fog).ToList();
		Assert.NotEmpty(fogged);
		var nucleus = vm.Nodes[Logic.GetFinalNode(tree)];
		var roads = RoadsInto(view, nucleus);
		Assert.Equal(nucleus.Node.FromOthers.Count, roads.Count);
		// Before any item, every road into the nucleus is hard.
		Assert.All(roads, l => Assert.Equal("hard", l.GetComponent<MeshRenderer>().sharedMaterial.name));

		// As the shop does on a purchase.
		foreach (var type in new[] { ItemType.RevealFog, ItemType.EasyFinalRoads })
		{
			var item = new Item { Data = sd.GetItemData(type) };
			Logic.AddItem(m, item);
			Logic.ApplyItem(m, vm, item, sd);
		}
		EngineLoop.RunSeconds(1.1f);
		Assert.All(fogs, f => Assert.True(f == null));
		Assert.All(fogged, v => Assert.True(v.Object.activeSelf));
		roads = RoadsInto(view, nucleus);
		Assert.Equal(nucleus.Node.FromOthers.Count, roads.Count);
		// EasyFinalRoads lowers the grade from hard to medium, and the road count stays the same.
		Assert.All(roads, l => Assert.Equal("medium", l.GetComponent<MeshRenderer>().sharedMaterial.name));
	}

	[Fact]
	public void WithoutAnOvertipAClickedNodeIsHeldStillWithoutAnError()
	{
		MetaTreeTests.StartGame(Complexity.Medium, out var m, out var vm);
		MetaTreeTests.BuildMap();
		MetaTreeTests.StartMap();
		var next = vm.Nodes[m.MetaModel.Tree.NextFromRootNodes[0]];

		// No overtip was built, so the click only sets MovementBlocked; no exception or error may
		// be logged.
		EngineLoop.Send(next.gameObject, "OnMouseDown");
		Assert.True(next.MovementBlocked);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}

	[Fact]
	public void ARootPastRowsThatStillHoldNodesWithoutViewsIsLaidOutFromItsOwnRow()
	{
		MetaTreeTests.StartGame(Complexity.Medium, out var m, out var vm);
		var tree = MetaTreeTests.GrowTree(m);
		// The root moves to row 1 before the view exists, so row 0 still holds nodes that never
		// get views.
		MetaTreeGenerator.UpdateRootNode(tree, tree.Rows[1][0]);
		var view = MetaTreeTests.BuildMap();
		view.Init(tree);
		view.Disable();
		view.Enable();

		view.Redraw();
		// EffectiveLineIndex counts from the root's row: the root is 0, and a node on row 2 is 1.
		Assert.Equal(0, vm.Nodes[tree.RootNode].NodePosition.EffectiveLineIndex);
		Assert.Equal(1, vm.Nodes[tree.Rows[2][0]].NodePosition.EffectiveLineIndex);
	}
}
