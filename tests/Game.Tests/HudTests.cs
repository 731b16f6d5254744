/*
 * Builds only the named scene objects that each HUD view binds and initialises the view over the
 * shared model and view model from ComplexEffectsTests.StartGame. Each view is then driven by
 * model changes, Enable and Disable calls and engine time. The counters redraw only while enabled,
 * the stars hold back a reveal asked while hidden, the slider clamps its values, and the loading
 * bar refills about once a second.
 */
using App.Controllers;
using App.Data;
using App.Models;
using App.Views;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 21: the resource counters (ResourcesView, shared by the View and the state controllers),
/// StarsView, the racing progress MultiSlider and the LoadingBarView.
/// </summary>
public class HudTests : GameTest
{
	[Fact]
	public void CountersFollowTheResourcesAndHideThemInTheTutorial()
	{
		var data = ComplexEffectsTests.StartGame(out var model, out var viewModel);
		BootScene.Put<Text>("CameraUI/Subtitles");
		var left = BootScene.Put<Text>("LeftCounter/Counter");
		var right = BootScene.Put<Text>("RightCounter/Counter");
		// The assistant is started because the last step relies on it to hide the counters in the
		// tutorial.
		Scene.FindOrCreate<Assistant>().Init();
		var counters = Scene.FindOrCreate<ResourcesView>();
		counters.Init();
		// Off the tutorial, the map's introduction leaves both counters shown.
		Logic.SelectComplexity(model, data, Complexity.Medium);
		model.UpdateState(ScenarioState.MetaStrategy);
		viewModel.PictureReady.Invoke();
		// Three seconds let the map's introduction run before the counters are read.
		EngineLoop.RunSeconds(3);

		// The first argument is points, shown on the right counter, and the second is time, shown
		// on the left; 3.2 points show as 4, and the time, 12.37 above its earlier value, shows as
		// 62.3.
		model.Resources.Add(3.2f, 12.37f, "test");
		// Time is cut to one decimal, points are rounded up.
		Assert.Equal("62.3", left.text);
		Assert.Equal("4", right.text);

		counters.Disable();
		Assert.False(left.transform.parent.gameObject.activeSelf);
		// Ten more points arrive while the counters are disabled, so the text keeps 4 until Enable
		// redraws it as 14.
		model.Resources.Add(10, 0, "test");
		Assert.Equal("4", right.text);
		counters.Enable();
		Assert.True(left.transform.parent.gameObject.activeSelf);
		Assert.Equal("14", right.text);

		// Choosing the tutorial makes the assistant hide both resources.
		Logic.SelectComplexity(model, data, Complexity.Easy);
		Assert.Equal("???", left.text);
		Assert.Equal("???", right.text);
	}

	[Fact]
	public void StarsShowUpToThreeAndARevealAskedWhileHiddenWaitsForTheNextEnableOnly()
	{
		ComplexEffectsTests.StartGame(out _, out _);
		var lights = new GameObject[3];
		for (int i = 0; i < 3; i++)
			lights[i] = BootScene.Put<Transform>("Stars/StarLight" + (i + 1)).gameObject;
		BootScene.Put<ParticleSystem>("Stars/Particles");
		var stars = BootScene.Put<StarsView>("Stars");
		stars.Init();
		stars.ShowStars(0);

		stars.Disable();
		// Five stars ask for more than the three lights; the reveal waits while hidden, then
		// lights all three after the next Enable.
		stars.ShowStarsWithAnimation(5);
		Assert.All(lights, l => Assert.False(l.activeSelf));
		stars.Enable();
		EngineLoop.RunSeconds(0.5f);
		Assert.All(lights, l => Assert.True(l.activeSelf));

		// A second disable and enable does not replay the earlier reveal, so only the single star
		// from ShowStars(1) stays lit.
		stars.ShowStars(1);
		stars.Disable();
		stars.Enable();
		EngineLoop.RunSeconds(0.5f);
		Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(lights, l => l.activeSelf));
	}

	[Fact]
	public void SliderKeepsTheSecondValueWithinTheFirstAndHidesItAtZero()
	{
		ComplexEffectsTests.StartGame(out _, out _);
		var slider = BootScene.Put<MultiSlider>("MultiSliderRacing");
		slider.Slider = BootScene.Put<Slider>("MultiSliderRacing/Slider");
		slider.Handle2 = BootScene.Put<Image>("MultiSliderRacing/Handle2");
		slider.Fill2 = BootScene.Put<Image>("MultiSliderRacing/Fill2");
		slider.Init();

		// The second value, 0.7, lies beyond the first, 0.4, so its handle and fill stop at 0.4.
		slider.Redraw(0.4f, 0.7f);
		Assert.Equal(0.4f, slider.Slider.value);
		Assert.True(slider.Handle2.enabled);
		Assert.Equal(0.4f, slider.Handle2.rectTransform.anchorMin.x);
		Assert.Equal(0.4f, slider.Fill2.rectTransform.anchorMax.x);

		// 1.5 clamps to the slider maximum of 1, and a second value of 0 hides the handle and
		// fill.
		slider.Redraw(1.5f, 0);
		Assert.Equal(1f, slider.Slider.value);
		Assert.False(slider.Handle2.enabled);
		Assert.False(slider.Fill2.enabled);

		// Enabling again resets the slider to 0.
		slider.Disable();
		slider.Enable();
		Assert.Equal(0f, slider.Slider.value);
	}

	[Fact]
	public void LoadingBarFillsInItsTimeStartsOverAndEmptiesOnStop()
	{
		ComplexEffectsTests.StartGame(out _, out _);
		var radial = BootScene.Put<Image>("CameraUI/RadialProgress");
		var bar = new GameObject("loading").AddComponent<LoadingBarView>();
		bar.Init();

		bar.PlayLoading();
		EngineLoop.RunSeconds(0.5f);
		Assert.True(radial.enabled);
		Assert.InRange(radial.fillAmount, 0.45f, 0.55f);
		// At 1.1 s the fill has passed full and started over, so it is back near empty.
		EngineLoop.RunSeconds(0.6f);
		Assert.InRange(radial.fillAmount, 0f, 0.15f);

		bar.StopLoading();
		EngineLoop.RunSeconds(0.2f);
		Assert.False(radial.enabled);
		Assert.Equal(0f, radial.fillAmount);
	}
}
