using System.Collections.Generic;
using App.Controllers;
using App.Data;
using App.Models;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 14: a run of dialogs stops at an interrupt.
/// </summary>
public class DialogsTests : GameTest
{
	readonly List<string> _shown = new List<string>();
	ViewModel _viewModel;

	void OnDialogChanged()
	{
		_shown.Add(_viewModel.CurrentDialog == null ? null : _viewModel.CurrentDialog.Id);
	}

	[Fact]
	public void InterruptEndsTheRunWithoutShowingTheRemainingSilentLines()
	{
		var data = new StaticData();
		data.Dialogs.Add(new Dialog { Id = "A", NoSound = true, Duration = 1 });
		data.Dialogs.Add(new Dialog { Id = "B", NoSound = true, Duration = 1 });
		data.Dialogs.Add(new Dialog { Id = "C", NoSound = true, Duration = 1 });
		_viewModel = new ViewModel();
		ActiveComponent.InitGeneralComponents(new Model(), null, null, _viewModel, data);
		var dialogs = new GameObject("assistant").AddComponent<DialogsController>();
		dialogs.Init();
		_viewModel.DialogChanged.AddListener(OnDialogChanged);

		dialogs.StartCoroutine(dialogs.PlayFromToDialogs("A", "C"));
		EngineLoop.RunSeconds(0.3f);
		dialogs.TryToInterrupt();
		EngineLoop.RunSeconds(0.5f);

		Assert.Equal(new[] { "A", null }, _shown);
		Assert.False(dialogs.IsPlaying);
	}
}
