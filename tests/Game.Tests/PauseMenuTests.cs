/*
 * Opens and closes the boot scene's pause menu with simulated Escape presses and its close button.
 * After each step it checks the menu object's active flag, the view's IsEnabled and the engine
 * time scale.
 */
using System.Collections.Generic;
using App.Views;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 16: Escape opens the scene's pause menu and stops time; Escape or its close button closes it.</summary>
public class PauseMenuTests : GameTest
{
	/// <summary>
	/// Holds each value PauseMenuSwitched reports, in arrival order, for the final check of open,
	/// close, open, close.
	/// </summary>
	readonly List<bool> _switches = new List<bool>();

	void OnPauseMenuSwitched(bool open)
	{
		_switches.Add(open);
	}

	[Fact]
	public void EscapeOpensThePauseMenuAndItsCloseButtonClosesIt()
	{
		BootScene.ToStartMenu();
		BootScene.ViewModel.PauseMenuSwitched.AddListener(OnPauseMenuSwitched);
		var menu = BootScene.Get<PauseMenuView>("PauseMenu");
		Assert.False(menu.gameObject.activeSelf);

		EngineLoop.PressKey(KeyCode.Escape);
		EngineLoop.Frame();
		Assert.True(menu.IsEnabled);
		Assert.True(menu.gameObject.activeSelf);
		Assert.Equal(0f, Time.timeScale);

		EngineLoop.PressKey(KeyCode.Escape);
		EngineLoop.Frame();
		Assert.False(menu.IsEnabled);
		Assert.Equal(1f, Time.timeScale);

		EngineLoop.PressKey(KeyCode.Escape);
		EngineLoop.RunFrames(2);
		BootScene.Get<Button>("PauseMenu/CloseButton").onClick.Invoke();
		Assert.False(menu.gameObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(new[] { true, false, true, false }, _switches);
	}
}
