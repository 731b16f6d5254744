using System.Linq;
using App.Controllers.Meta;
using App.Data;
using App.Models;
using App.Views.Meta;
using Unity.Components.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 23: the debug scenes run the game's parts on their own.
/// </summary>
public class DebugToolsTests : GameTest
{
	/// <summary>
	/// Reads the shared view model that the debug scene made.
	/// </summary>
	abstract class Shared : ActiveComponent
	{
		public static ViewModel ViewModel => _viewModel;
	}

	bool IsError(string log) => log.StartsWith("Exception") || log.StartsWith("Error");

	[Fact]
	public void MetaTreeTesterBuildsAndFillsItsFirstRows()
	{
		EngineLoop.CreateMainCamera();
		var view = new GameObject("tester view").AddComponent<MetaTreeTesterView>();
		view.FlowText = new GameObject("flow text").AddComponent<Text>();
		view.WorldInScreenDrawer = view.gameObject.AddComponent<WorldInScreenDrawer>();
		var tester = new GameObject("tester").AddComponent<MetaTreeTester>();

		EngineLoop.RunFrames(3);

		Assert.DoesNotContain(Logs, IsError);
		// The first params (MaxRows 5) add a row of 2-3 and one of 4-5 nodes to the generated two.
		Assert.Equal(4, tester.Tree.Rows.Count);
		Assert.InRange(tester.Tree.Rows[2].Count, 2, 3);
		Assert.InRange(tester.Tree.Rows[3].Count, 4, 5);
		Assert.All(tester.Tree.Rows.SelectMany(r => r), n => Assert.NotNull(n.MetaObject));
	}

	[Fact]
	public void AssistantDebugHandlesArrivalAtANewRoot()
	{
		EngineLoop.CreateMainCamera();
		new GameObject("debug").AddComponent<AssistantDebug>();
		EngineLoop.RunFrames(2);
		ActiveComponent.Model.MetaModel.Tree = MetaTreeGenerator.Generate();
		ActiveComponent.Model.UpdateState(ScenarioState.MetaStrategy);
		var assistant = Object.FindObjectOfType<Assistant>();
		Assert.False(assistant.IsWorking);

		Shared.ViewModel.NewRootDrawed.Invoke();
		EngineLoop.RunFrames(2);

		// The new root asks the assistant for its racing hint.
		Assert.True(assistant.IsWorking);
		Assert.DoesNotContain(Logs, IsError);
	}
}
