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
		Assert.True(tester.Tree.Rows.Count >= 2);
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

		Shared.ViewModel.NewRootDrawed.Invoke();
		EngineLoop.RunFrames(2);

		Assert.DoesNotContain(Logs, IsError);
	}
}
