using System.Collections.Generic;
using App.Data;
using App.Models;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR;
using Xunit;

/// <summary>Job 8: the booted InputController turns keys, buttons and clicks into view-model events.</summary>
public class InputTests : GameTest
{
	int _pauses;
	int _interruptions;
	readonly List<Vector2> _clicks = new List<Vector2>();

	void OnPause() { _pauses++; }
	void OnInterruption() { _interruptions++; }
	void OnClick(Vector2 p) { _clicks.Add(p); }

	/// <summary>One frame, with a skippable cut scene playing or not; returns the interruptions it raised.</summary>
	int Frame(ViewModel vm, bool cutScene)
	{
		vm.IsSkippableCutScenePlaying = cutScene;
		int before = _interruptions;
		EngineLoop.Frame();
		return _interruptions - before;
	}

	[Fact]
	public void KeysButtonsAndClicksBecomeViewModelEvents()
	{
		BootScene.ToStartMenu();
		var vm = BootScene.ViewModel;
		vm.PauseMenuInput.AddListener(OnPause);
		vm.InterruptionInput.AddListener(OnInterruption);
		vm.ClickInput.AddListener(OnClick);

		EngineLoop.PressKey(KeyCode.Escape);
		EngineLoop.Frame();
		BootScene.Get<Button>("ScreenUI/PauseButton").onClick.Invoke();
		Assert.Equal(2, _pauses);

		// A click is always reported; it interrupts only a skippable cut scene or a talking assistant.
		Input.mousePosition = new Vector3(100, 200, 0);
		Input.SetMouseButtonDown(0);
		Assert.Equal(0, Frame(vm, false));
		Input.SetMouseButtonDown(0);
		Assert.Equal(1, Frame(vm, true));
		Assert.Equal(new[] { new Vector2(100, 200), new Vector2(100, 200) }, _clicks);

		// The gamepad skip buttons act the same way, without a click.
		EngineLoop.PressKey(KeyCode.JoystickButton1);
		Assert.Equal(0, Frame(vm, false));
		vm.AssistantEvent.Invoke(AssistantEvent.MetagameStart);
		EngineLoop.Frame();
		Assert.False(vm.IsTransitionAllowed);
		EngineLoop.PressKey(KeyCode.JoystickButton17);
		Assert.Equal(1, Frame(vm, false));
		Assert.Equal(2, _clicks.Count);
		EngineLoop.Frame();
		Assert.True(vm.IsTransitionAllowed);

		bool deviceView = XRSettings.showDeviceView;
		EngineLoop.PressKey(KeyCode.M);
		EngineLoop.Frame();
		Assert.Equal(!deviceView, XRSettings.showDeviceView);
	}
}
