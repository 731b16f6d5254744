using System;
using System.Reflection;
using App.Models;
using App.Views;
using App.Views.Meta;
using App.Views.Racing;
using App.Views.StartMenu;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boot level as far as a booted game binds it: the engine's camera, Program, and the "Player" rig
/// holding the UI the services and the three state controllers find at init (pause menu, difficulty
/// screen, end screens, shop, counters, countdown, carousel). Under the rig, which Controller makes
/// persistent, the UI outlives level loads as headset UI does. Art (cut scenes, map prefabs, pipes) is
/// not here, so the intro, the map and the racing stop where they need it. Its Put builds scene objects by path
/// for the other tests too.
/// </summary>
public static class BootScene
{
	public static GameObject Player;

	/// <summary>Resets the statics a boot depends on and builds the boot level; the game starts at the next frame.</summary>
	public static Program Start()
	{
		Program.Instance = null;
		OVRSwitcher.LastSwitchedState = OVRSwitcher.VRSwitchState.NotSwitched;
		SingleView.Locked = null;
		Time.timeScale = 1f;
		EngineLoop.CreateMainCamera();
		return Build();
	}

	/// <summary>Boots and runs into the start menu.</summary>
	public static void ToStartMenu()
	{
		Start();
		RunLaunch();
	}

	/// <summary>Runs a launch with a key held (the headset wait ends at once) into the start menu.</summary>
	public static void RunLaunch()
	{
		Input.SetKey(KeyCode.Space, true);
		EngineLoop.RunSeconds(1);
		Input.SetKey(KeyCode.Space, false);
	}

	/// <summary>
	/// Runs a relaunch: the Relauncher tears the old objects down and reloads the boot level, which
	/// brings its objects (and its own Program) back before the game launches again.
	/// </summary>
	public static void RunRelaunch()
	{
		var old = Player;
		for (int i = 0; i < 600 && old != null; i++)
			EngineLoop.Frame();
		Build();
		RunLaunch();
	}

	/// <summary>The view model the booted game's components share.</summary>
	public static ViewModel ViewModel
	{
		get { return (ViewModel)typeof(ActiveComponent).GetField("_viewModel", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null); }
	}

	/// <summary>The component at a path under "Player", active or not.</summary>
	public static T Get<T>(string path) where T : Component
	{
		return Player.transform.Find(path).GetComponent<T>();
	}

	/// <summary>The object at the path (missing parts created, the first at the root) and its T, added when missing.</summary>
	public static T Put<T>(string path) where T : Component
	{
		Transform t = null;
		foreach (var name in path.Split('/'))
		{
			var next = t != null ? t.Find(name) : GameObject.Find("/" + name)?.transform;
			if (next == null)
			{
				next = new GameObject(name).transform;
				next.parent = t;
			}
			t = next;
		}
		var c = t.GetComponent<T>();
		return c != null ? c : t.gameObject.AddComponent<T>();
	}

	static Program Build()
	{
		Player = new GameObject("Player");
		Put<PauseMenuView>("Player/PauseMenu");
		foreach (var button in new[] { "CloseButton", "ResumeButton", "ExitGameButton", "ExitAppButton" })
			Put<Button>("Player/PauseMenu/" + button);
		Put<Image>("Player/PauseMenu/ViewControlToggle");
		Put<Button>("Player/PauseMenu/ViewControlToggle");
		Put<Image>("Player/PauseMenu/ViewControlToggle/ToggleOn");
		Put<Text>("Player/PauseMenu/ViewControlToggle/ButtonText");
		Put<StartMenuView>("Player/DifficultyScreen");
		foreach (var level in new[] { "Easy", "Normal", "Hard", "Expert" })
		{
			Put<Text>("Player/DifficultyScreen/" + level + "Text");
			Put<Button>("Player/DifficultyScreen/" + level + "Button");
			for (int i = 1; i <= 3; i++)
				Put<Transform>("Player/DifficultyScreen/" + level + "Stars/StarLight" + i);
		}
		Put<Text>("Player/ImportantMessage");
		Put<Button>("Player/ScreenUI/PauseButton");
		Put<Image>("Player/CameraUI/Aim");
		Put<Image>("Player/CameraUI/RadialProgress");
		Put<Canvas>("Player/CameraUI");
		Put<Canvas>("Player/HelmetUI");
		Put<EndGameView>("Player/GameEndScreen");
		Put<Text>("Player/GameEndScreen/TitleText");
		Put<Text>("Player/GameEndScreen/Button/ButtonText");
		// Each end screen finds a "HelmetUI/Stars"; the first goes inactive with its screen.
		foreach (var stars in new[] { "HelmetUI/Stars", "RacingEndScreen/HelmetUI/Stars" })
			for (int i = 1; i <= 3; i++)
				Put<Transform>("Player/" + stars + "/StarLight" + i);
		Put<MetaTreeView>("Player/MetaTree");
		foreach (var item in new[] { "ShopScreen/Item1", "ShopScreen/Item2" })
		{
			Put<RectTransform>("Player/" + item);
			foreach (var text in new[] { "Name", "DescGame", "DescFiction", "PriceCounter" })
				Put<Text>("Player/" + item + "/" + text);
			Put<Image>("Player/" + item + "/PriceIcon1");
			Put<Image>("Player/" + item + "/PriceIcon2");
			Put<Transform>("Player/" + item + "/BuyButtonSelect");
		}
		Put<Transform>("Player/ShopScreen/Item2/CloseButton");
		Put<Text>("Player/BottomButton/Button/Name");
		Put<BoxCollider>("Player/BottomButton/Button");
		Put<Text>("Player/LeftCounter/Counter");
		Put<Text>("Player/RightCounter/Counter");
		Put<RacingEndScreenView>("Player/RacingEndScreen");
		Put<RacingCountdownView>("Player/CountDown");
		foreach (var image in new[] { "ImageFX1", "ImageFX2", "Image1", "Image2", "Image3", "ImageGo" })
			Put<Image>("Player/CountDown/" + image);
		Put<MultiSlider>("Player/MultiSliderRacing");
		Put<Animator>("Player/Carousel");
		Put<CarouselView>("Player/Carousel");
		foreach (var image in new[] { "Image0", "Image1", "TextBack" })
			Put<Image>("Player/Carousel/" + image);
		Put<Text>("Player/Carousel/Text");
		Put<Button>("Player/Carousel/StartButton");
		Put<Text>("Player/Carousel/StartButton/StartText");
		return new GameObject("Program").AddComponent<Program>();
	}
}
