using System;
using System.Linq;
using App.Controllers;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using App.Views;
using App.Views.Meta;
using Unity.Components.Scene;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 17: the map grows a row per visit up to the nucleus, with fog and viruses from their rows on. Also holds
/// the pieces the map tests share: a chosen level and the scene of the map (gaps.md §9 rows 8 and 18).
/// </summary>
public class MetaTreeTests : GameTest
{
	/// <summary>Static data, model and view model of a game whose level is chosen, and the main camera.</summary>
	internal static StaticData StartGame(Complexity c, out Model m, out ViewModel vm)
	{
		SingleView.Locked = null;
		ClickableObject.IsActive = true;
		var sd = Program.LoadStaticData();
		m = new Model();
		Logic.FillModelWithInitialData(m);
		vm = new ViewModel();
		ActiveComponent.InitGeneralComponents(m, null, null, vm, sd);
		Logic.SelectComplexity(m, sd, c);
		EngineLoop.CreateMainCamera();
		return sd;
	}

	static GameObject Prefab(GameObject holder, string path)
	{
		var go = RacingScene.Add<Transform>(path.Substring(path.IndexOf('/') + 1), holder.transform).gameObject;
		EngineLoop.Assets[path] = go;
		return go;
	}

	/// <summary>
	/// The map's scene objects and prefabs (the prefabs under an inactive holder, out of the scene) and the scene's
	/// MetaTreeView, whose road materials are named easy, medium and hard.
	/// </summary>
	internal static MetaTreeView BuildMap()
	{
		var prefabs = new GameObject("prefabs");
		prefabs.SetActive(false);
		var dome = Prefab(prefabs, "MetaGame/dome");
		foreach (var part in new[] { "normal", "disabled", "active", "dots" })
			RacingScene.Add<MeshRenderer>(part, dome.transform);
		Prefab(prefabs, "MetaGame/fog").AddComponent<Animator>();
		Prefab(prefabs, "MetaGame/line").AddComponent<ScaledLineOr>().gameObject.AddComponent<MeshRenderer>();
		Prefab(prefabs, "MetaGame/metaVirus");
		Prefab(prefabs, "MetaGame/explosion").AddComponent<Animator>();

		new GameObject("MetaTreeRoot");
		new GameObject("TRS");
		new GameObject("nucleusTarget", typeof(SphereCollider));
		new GameObject("nucleusRoadsTarget");
		new GameObject("far").tag = "FarCameraObjects";

		var view = new GameObject("MetaTree").AddComponent<MetaTreeView>();
		view.NodeActiveMaterial = new Material((Shader)null) { name = "active" };
		view.VirusMaterial = new Material((Shader)null) { name = "virus" };
		view.EasyRoadMaterial = new Material((Shader)null) { name = "easy" };
		view.MediumRoadMaterial = new Material((Shader)null) { name = "medium" };
		view.HardRoadMaterial = new Material((Shader)null) { name = "hard" };
		return view;
	}

	/// <summary>Grows the model's map as MetaTreeController does, a row per visit, until GetRowSize says stop.</summary>
	internal static MetaTree GrowTree(Model m)
	{
		var tree = m.MetaModel.Tree;
		var generator = new GameObject("generator").AddComponent<MetaDataGenerator>();
		generator.Init(tree, m.ComplexitySet.TreeParams);
		int size;
		while ((size = Logic.GetRowSize(m, tree, tree.Rows.Count)) > 0)
		{
			MetaTreeGenerator.AddRow(tree, size);
			generator.FillMetaData(tree.Rows.Count - 1);
		}
		return tree;
	}

	/// <summary>The map as MetaGameController starts it: Init, off, then on when the state begins.</summary>
	internal static MetaTreeController StartMap()
	{
		var c = new GameObject("meta").AddComponent<MetaTreeController>();
		c.Init();
		c.Disable();
		c.Enable();
		EngineLoop.RunSeconds(5f);
		return c;
	}

	/// <summary>
	/// The player picks next on the map (the view's NodeSelected, which the overtip's Go raises) and comes back
	/// from its racing: the controller goes off and on again, as MetaGameController switches its children.
	/// </summary>
	internal static void Visit(MetaTreeController c, MetaTreeView view, Node next)
	{
		view.NodeSelected.Invoke(next);
		EngineLoop.RunSeconds(1.1f);
		c.Disable();
		c.Enable();
		EngineLoop.RunSeconds(5f);
	}

	[Fact]
	public void MapGrowsARowPerVisitUpToTheNucleusWithFogAndVirusFromTheirRows()
	{
		StartGame(Complexity.Hard, out var m, out _);
		var p = m.ComplexitySet.TreeParams;
		var view = BuildMap();
		var c = StartMap();
		var tree = m.MetaModel.Tree;

		Assert.Equal(p.MaxRows, tree.Data.TotalRows);
		Assert.Equal(p.RowsWithDoubleFog, tree.Data.RowsWithDoubleFog.Count);
		Assert.Equal(p.RowsWithDoubleVirus, tree.Data.RowsWithDoubleVirus.Count);
		Assert.Equal(p.FirstObjectType, tree.Rows[1].Single().MetaObject.Data.Type);
		for (int visits = 0; ; visits++)
		{
			var at = tree.RootNodeLineIndex;
			Assert.Equal(visits, at);
			// Two rows ahead of the root are built, up to the last one.
			Assert.Equal(Math.Min(at + 3, p.MaxRows), tree.Rows.Count);
			var last = tree.Rows.Count - 1;
			for (int i = 0; i < tree.Rows.Count; i++)
			{
				var row = tree.Rows[i];
				if (i < at)
					Assert.Empty(row);
				if (i > at)
					Assert.All(row, n => Assert.Contains(n, tree.AccessibleFromRoot));
				if (i < p.FogStartIndex)
					Assert.DoesNotContain(row, n => n.MetaObject.WithFog);
				if (i < p.VirusStartIndex)
					Assert.DoesNotContain(row, n => n.MetaObject.WithVirus);
			}
			var newRow = tree.Rows[last];
			if (last == p.MaxRows - 1)
			{
				var nucleus = Assert.Single(newRow);
				Assert.Equal(MetaObjectType.Nucleus, nucleus.MetaObject.Data.Type);
				Assert.False(nucleus.MetaObject.WithFog || nucleus.MetaObject.WithVirus);
			}
			else
			{
				Assert.InRange(newRow.Count, 3, 5);
				Assert.DoesNotContain(newRow, n => n.MetaObject.Data.Type == MetaObjectType.Nucleus);
				if (last == at + 2 && tree.Data.RowsWithDoubleFog.Contains(last))
					Assert.Contains(newRow, n => n.MetaObject.WithFog);
				if (last == at + 2 && tree.Data.RowsWithDoubleVirus.Contains(last))
					Assert.Contains(newRow, n => n.MetaObject.WithVirus);
			}
			if (tree.RootNode.MetaObject.Data.Type == MetaObjectType.Nucleus)
				break;
			Visit(c, view, tree.NextFromRootNodes[0]);
		}
		Assert.Equal(p.MaxRows - 1, tree.RootNodeLineIndex);
	}

	[Fact]
	public void BranchesReachEveryNodeOfTheNextRowWithoutCrossing()
	{
		foreach (var bottom in new[] { 1, 3, 4, 5 })
			foreach (var top in new[] { 1, 3, 4, 5 })
				for (int repeat = 0; repeat < 20; repeat++)
				{
					var tree = MetaTreeGenerator.Generate();
					MetaTreeGenerator.AddRow(tree, 4);
					MetaTreeGenerator.AddRow(tree, bottom);
					MetaTreeGenerator.AddRow(tree, top);
					var low = tree.Rows[3];
					var high = tree.Rows[4];
					Assert.All(high, n => Assert.NotEmpty(n.FromOthers));
					for (int i = 0; i < low.Count; i++)
					{
						var targets = low[i].Next.Select(b => high.IndexOf(b.Destination)).ToList();
						Assert.NotEmpty(targets);
						Assert.Equal(targets.Count, targets.Distinct().Count());
						if (i > 0)
							Assert.True(low[i - 1].Next.Max(b => high.IndexOf(b.Destination)) <= targets.Min());
					}
				}
	}

	[Fact]
	public void FogFallsOnTheSpecialObjectAndTheVirusFollowsTheFog()
	{
		StartGame(Complexity.Hard, out var m, out _);
		var p = m.ComplexitySet.TreeParams;
		p.RowsWithDoubleFog = p.RowsWithDoubleVirus = 0;
		p.FogChanceOnSpecialObject = p.VirusWithFogChance = 1;
		p.FogChanceOnStandardObject = p.VirusNoFogChance = 0;
		var tree = GrowTree(m);

		var nodes = tree.Rows.SelectMany(r => r).ToList();
		var special = Assert.Single(nodes, n => p.SpecialTypes.Contains(n.MetaObject.Data.Type));
		Assert.InRange(tree.Rows.FindIndex(r => r.Contains(special)), p.SpecialObjectsStartIndex, p.MaxRows - 3);
		Assert.All(nodes, n => Assert.Equal(n == special, n.MetaObject.WithFog));
		Assert.All(nodes, n => Assert.Equal(n.MetaObject.WithFog, n.MetaObject.WithVirus));
	}
}
