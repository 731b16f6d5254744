using App.Controllers;
using App.Models;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 27: the aim reticle, its progress ring and gaze selection of a button.</summary>
public class AimJobTests : GameTest
{
	int _clicks;

	[Fact]
	public void ShownAimFillsItsRingWhileAButtonIsHeldClicksItAndHidesOnFade()
	{
		Scene.DefaultComponentsBase = null;
		TriggeredTarget.Current = null;
		var viewModel = new ViewModel();
		ActiveComponent.InitGeneralComponents(new Model(), null, null, viewModel, null);
		var watcher = EngineLoop.CreateMainCamera().AddComponent<AimWatcher>();
		var cameraUI = RacingScene.Add<Transform>("CameraUI");
		var aim = RacingScene.Add<Image>("Aim", cameraUI);
		var ring = RacingScene.Add<Image>("RadialProgress", cameraUI);

		// As Controller.Run does, then the start menu shows the aim (gaze selection is on in VR).
		var controller = Scene.FindOrCreate<AimController>();
		controller.Init();
		controller.Disable();
		Assert.False(aim.gameObject.activeSelf);
		Assert.False(watcher.enabled);
		viewModel.StartMenuWindowSwitched.Invoke(true);
		EngineLoop.RunSeconds(1.2f);
		Assert.True(aim.gameObject.activeSelf);
		Assert.Equal(1f, aim.color.a);
		Assert.True(watcher.enabled);

		var button = RacingScene.Add<Button>("EasyButton");
		button.onClick.AddListener(() => _clicks++);
		var ui = button.gameObject.AddComponent<TargetedUI>();
		EngineLoop.Frame();
		var trigger = ui.Target.AimTrigger;

		// What AimWatcher does when its ray meets the button.
		trigger.Activate();
		EngineLoop.RunSeconds(0.5f);
		Assert.True(ring.enabled);
		Assert.InRange(ring.fillAmount, 0.4f, 0.6f);
		Assert.Equal(viewModel.Progress, ring.fillAmount);
		Assert.Equal(0, _clicks);
		EngineLoop.RunSeconds(0.6f);
		Assert.Equal(1, _clicks);

		// Held again, then a scene fade hides the aim and interrupts the hold.
		trigger.Deactivate();
		trigger.Activate();
		EngineLoop.RunSeconds(0.5f);
		viewModel.SceneFadeStarted.Invoke();
		Assert.False(aim.gameObject.activeSelf);
		Assert.False(ring.enabled);
		Assert.False(watcher.enabled);
		Assert.Equal(0f, viewModel.Progress);
		EngineLoop.RunSeconds(1);
		Assert.Equal(1, _clicks);

		// The new map root shows the aim again; held again, then the ray finds nothing: the watcher
		// lets the button go before it clicks.
		viewModel.NewRootDrawed.Invoke();
		EngineLoop.RunSeconds(1.2f);
		Assert.True(watcher.enabled);
		trigger.Deactivate();
		trigger.Activate();
		EngineLoop.RunSeconds(0.5f);
		watcher._currentTarget = trigger;
		EngineLoop.Frame();
		Assert.False(trigger.Active);
		Assert.Equal(0f, viewModel.Progress);
		Assert.False(ring.enabled);
		EngineLoop.RunSeconds(1);
		Assert.Equal(1, _clicks);
	}
}
