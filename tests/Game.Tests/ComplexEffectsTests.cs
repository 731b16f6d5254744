using System.Collections.Generic;
using App.Data;
using App.Models;
using App.Views;
using Unity.Components.Scene;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 15: the View's ComplexEffectsView plays how-tos and comics on the scene's "Carousel" (CarouselView,
/// CarouselPlayer), each effect type once. Also holds the shared start the other test classes of this
/// group use. The cut scenes need their prefabs under Resources ("CutScenes/..."), engine data that is
/// not here, so they are not played.
/// </summary>
public class ComplexEffectsTests : GameTest
{
	readonly List<string> _drawn = new List<string>();
	int _howToDone;
	int _outroDone;

	/// <summary>The shared parts as Program sets them (static data from data.json), without a view.</summary>
	public static StaticData StartGame(out Model model, out ViewModel viewModel)
	{
		SingleView.Locked = null;
		Scene.DefaultComponentsBase = null;
		var data = Program.LoadStaticData();
		model = new Model();
		viewModel = new ViewModel();
		ActiveComponent.InitGeneralComponents(model, null, null, viewModel, data);
		return data;
	}

	/// <summary>The canvases and the "Carousel" the View binds (gaps.md §9 rows 13-14); returns the carousel.</summary>
	static GameObject BuildViewScene()
	{
		BootScene.Put<Canvas>("CameraUI");
		BootScene.Put<Canvas>("HelmetUI");
		BootScene.Put<Image>("Carousel/Image0");
		BootScene.Put<Image>("Carousel/Image1");
		BootScene.Put<Image>("Carousel/TextBack");
		BootScene.Put<Text>("Carousel/Text");
		BootScene.Put<Button>("Carousel/StartButton");
		BootScene.Put<Text>("Carousel/StartButton/StartText");
		return GameObject.Find("Carousel");
	}

	View StartView(out GameObject carousel)
	{
		var data = StartGame(out var model, out var viewModel);
		carousel = BuildViewScene();
		var view = Scene.FindOrCreate<View>();
		ActiveComponent.InitGeneralComponents(model, view, null, viewModel, data);
		view.Init();
		viewModel.CarouselItemDrawed.AddListener(_drawn.Add);
		return view;
	}

	[Fact]
	public void HowToShowsEachSlideThenCallsBackAndPlaysOnlyOnce()
	{
		var view = StartView(out var carousel);

		view.PlayEffect(ComplexEffectType.MetaGameGowTo, () => _howToDone++);
		Assert.True(carousel.activeSelf);
		EngineLoop.RunSeconds(2);

		Assert.Equal(new[] { "metagame_howto_1", "metagame_howto_2" }, _drawn);
		Assert.Equal("2/2", carousel.transform.Find("Text").GetComponent<Text>().text);
		Assert.Equal(1, _howToDone);
		Assert.False(carousel.activeSelf);

		// A second request of the same type skips playback and calls back at once.
		view.PlayEffect(ComplexEffectType.MetaGameGowTo, () => _howToDone++);
		EngineLoop.RunSeconds(1);
		Assert.Equal(2, _howToDone);
		Assert.Equal(2, _drawn.Count);
		Assert.False(carousel.activeSelf);
	}

	[Fact]
	public void ComicEndsOnlyByItsButtonAndTheEffectItReplacedNeverCallsBack()
	{
		var view = StartView(out var carousel);
		var button = carousel.transform.Find("StartButton").gameObject;

		view.PlayEffect(ComplexEffectType.MetaGameGowTo, () => _howToDone++);
		EngineLoop.Frame();
		view.PlayEffect(ComplexEffectType.OutroComics, () => _outroDone++);
		// A whole pass of the cycled comic (30 s on its last slide) does not end it.
		EngineLoop.RunSeconds(35);

		Assert.Equal(0, _howToDone);
		Assert.Equal(0, _outroDone);
		Assert.True(carousel.activeSelf);
		Assert.True(button.activeSelf);
		Assert.Equal("Continue", button.transform.Find("StartText").GetComponent<Text>().text);
		Assert.Contains("outro_normal_2", _drawn);
		Assert.DoesNotContain("metagame_howto_2", _drawn);

		button.GetComponent<Button>().onClick.Invoke();

		Assert.Equal(1, _outroDone);
		Assert.Equal(0, _howToDone);
		Assert.False(carousel.activeSelf);
	}

	[Fact]
	public void ANewSlideListPlayedOverARunningOneReplacesIt()
	{
		var vm = new ViewModel();
		vm.CarouselItemDrawed.AddListener(_drawn.Add);
		var go = new GameObject("player");
		var player = go.AddComponent<CarouselPlayer>();
		player.Init(go.AddComponent<Image>(), new GameObject("fake").AddComponent<Image>(), new GameObject("text").AddComponent<Text>(),
			new GameObject("back").AddComponent<Image>(), vm, null, () => _howToDone++);

		player.Play(new[] { "a", "b", "c" }, true, false);
		EngineLoop.RunSeconds(0.1f);
		player.Play(new[] { "x", "y" }, true, false);
		EngineLoop.RunSeconds(2);

		Assert.Equal(new[] { "a", "x", "y" }, _drawn);
		Assert.Equal(1, _howToDone);
	}
}
