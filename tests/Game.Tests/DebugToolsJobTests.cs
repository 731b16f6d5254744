/*
 * Runs the map debug view alone in the metagame level. Once the generator and debug components
 * have built a tree sized by the Extreme set, each loop pass clicks the first node after the root
 * and checks three things: the root moves there, the rows grow, and the drawn node views match the
 * rows that remain.
 */
using System.Linq;
using App.Controllers.Meta;
using App.Data;
using App.Views;
using App.Views.Meta;
using Unity.Components.Scene;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 23: the map's debug view runs the map alone in the "metagame" level, where a click on a node moves there at
/// once and grows the map.
/// </summary>
public class DebugToolsJobTests : GameTest
{
	[Fact]
	public void MapDebugViewMovesToAClickedNodeAndGrowsTheMap()
	{
		SingleView.Locked = null;
		ClickableObject.IsActive = true;
		Application.LoadLevel("metagame");
		EngineLoop.Frame();
		MetaTreeTests.BuildMap();
		new GameObject("generator", typeof(MetaDataGenerator));
		new GameObject("debug", typeof(MetaTreeViewDebug));
		EngineLoop.RunSeconds(5f);

		var maxRows = Program.LoadStaticData().GetSet(Complexity.Extreme).TreeParams.MaxRows;
		var tree = ActiveComponent.Model.MetaModel.Tree;
		Assert.Equal(maxRows, tree.Data.TotalRows);
		Assert.Equal(3, tree.Rows.Count);
		for (int row = 1; row < maxRows; row++)
		{
			var next = tree.NextFromRootNodes[0];
			var nodeView = Object.FindObjectsOfType<NodeView>().Single(v => v.Node == next);
			EngineLoop.Send(nodeView.gameObject, "OnMouseDown");
			Assert.Same(next, tree.RootNode);
			// Each click adds one row up to the limit: with maxRows 5, row 1 gives 4 rows, row 2
			// gives 5, and row 3 stays at 5.
			Assert.Equal(System.Math.Min(row + 3, maxRows), tree.Rows.Count);
			EngineLoop.RunSeconds(5f);
			// Rows before index row are behind the new root, so only the nodes of later rows are
			// expected to keep a bound view.
			Assert.Equal(tree.Rows.Skip(row).Sum(r => r.Count), Object.FindObjectsOfType<NodeView>().Count(v => v.Node != null));
		}
		// After maxRows - 1 clicks the root sits on the last row.
		Assert.Equal(MetaObjectType.Nucleus, tree.RootNode.MetaObject.Data.Type);
		Assert.DoesNotContain(Logs, l => l.StartsWith("Exception") || l.StartsWith("Error"));
	}
}
