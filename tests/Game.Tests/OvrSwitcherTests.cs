using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Job 7: OVRSwitcher puts the view in headset or flat-camera mode; a relaunch keeps the last switch and the toggle switches back.</summary>
public class OvrSwitcherTests : GameTest
{
	int _modeChanges;

	void OnVRModeChanged()
	{
		_modeChanges++;
	}

	[Fact]
	public void PauseToggleSwitchesToTheFlatCameraAndARelaunchKeepsIt()
	{
		BootScene.Start();
		EngineLoop.Frame();
		// Auto with a headset present: VR.
		Assert.Equal(OVRSwitcher.VRSwitchState.VR, OVRSwitcher.LastSwitchedState);
		Assert.Equal(106f, Camera.main.fieldOfView);
		Assert.True(OVRSwitcher.IsOVR());
		BootScene.RunLaunch();

		BootScene.ViewModel.VRModeChanged.AddListener(OnVRModeChanged);
		EngineLoop.PressKey(KeyCode.Escape);
		EngineLoop.RunFrames(2);
		BootScene.Get<Button>("PauseMenu/ViewControlToggle").onClick.Invoke();

		Assert.Equal(1, _modeChanges);
		Assert.Equal(OVRSwitcher.VRSwitchState.NoVR, OVRSwitcher.LastSwitchedState);
		Assert.Equal(80f, Camera.main.fieldOfView);
		Assert.EndsWith(" Off", BootScene.Get<Text>("PauseMenu/ViewControlToggle/ButtonText").text);
		Assert.False(BootScene.Get<Image>("PauseMenu/ViewControlToggle/ToggleOn").enabled);

		BootScene.Get<Button>("PauseMenu/ExitGameButton").onClick.Invoke();
		BootScene.RunRelaunch();

		// The relaunch switches to the last mode, not the configured Auto.
		Assert.Equal(OVRSwitcher.VRSwitchState.NoVR, OVRSwitcher.LastSwitchedState);
		Assert.False(OVRSwitcher.IsOVR());

		// The toggle reads the flat mode back and switches to the headset.
		EngineLoop.PressKey(KeyCode.Escape);
		EngineLoop.RunFrames(2);
		BootScene.Get<Button>("PauseMenu/ViewControlToggle").onClick.Invoke();
		Assert.Equal(OVRSwitcher.VRSwitchState.VR, OVRSwitcher.LastSwitchedState);
		Assert.Equal(106f, Camera.main.fieldOfView);
		Assert.EndsWith(" On", BootScene.Get<Text>("PauseMenu/ViewControlToggle/ButtonText").text);
		Assert.True(BootScene.Get<Image>("PauseMenu/ViewControlToggle/ToggleOn").enabled);
	}
}
