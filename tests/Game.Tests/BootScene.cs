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
/// not here, so the intro, the map and the racing stop where they need it.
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

	static Program Build()
	{
		Player = new GameObject("Player");
		Add("PauseMenu", typeof(PauseMenuView));
		foreach (var button in new[] { "CloseButton", "ResumeButton", "ExitGameButton", "ExitAppButton" })
			Add("PauseMenu/" + button, typeof(Button));
		Add("PauseMenu/ViewControlToggle", typeof(Image), typeof(Button));
		Add("PauseMenu/ViewControlToggle/ToggleOn", typeof(Image));
		Add("PauseMenu/ViewControlToggle/ButtonText", typeof(Text));
		Add("DifficultyScreen", typeof(StartMenuView));
		foreach (var level in new[] { "Easy", "Normal", "Hard", "Expert" })
		{
			Add("DifficultyScreen/" + level + "Text", typeof(Text));
			Add("DifficultyScreen/" + level + "Button", typeof(Button));
			for (int i = 1; i <= 3; i++)
				Add("DifficultyScreen/" + level + "Stars/StarLight" + i);
		}
		Add("ImportantMessage", typeof(Text));
		Add("ScreenUI/PauseButton", typeof(Button));
		Add("CameraUI/Aim", typeof(Image));
		Add("CameraUI/RadialProgress", typeof(Image));
		Add("CameraUI", typeof(Canvas));
		Add("HelmetUI", typeof(Canvas));
		Add("GameEndScreen", typeof(EndGameView));
		Add("GameEndScreen/TitleText", typeof(Text));
		Add("GameEndScreen/Button/ButtonText", typeof(Text));
		// Each end screen finds a "HelmetUI/Stars"; the first goes inactive with its screen.
		foreach (var stars in new[] { "HelmetUI/Stars", "RacingEndScreen/HelmetUI/Stars" })
			for (int i = 1; i <= 3; i++)
				Add(stars + "/StarLight" + i);
		Add("MetaTree", typeof(MetaTreeView));
		foreach (var item in new[] { "ShopScreen/Item1", "ShopScreen/Item2" })
		{
			Add(item, typeof(RectTransform));
			foreach (var text in new[] { "Name", "DescGame", "DescFiction", "PriceCounter" })
				Add(item + "/" + text, typeof(Text));
			Add(item + "/PriceIcon1", typeof(Image));
			Add(item + "/PriceIcon2", typeof(Image));
			Add(item + "/BuyButtonSelect");
		}
		Add("ShopScreen/Item2/CloseButton");
		Add("BottomButton/Button/Name", typeof(Text));
		Add("BottomButton/Button", typeof(BoxCollider));
		Add("LeftCounter/Counter", typeof(Text));
		Add("RightCounter/Counter", typeof(Text));
		Add("RacingEndScreen", typeof(RacingEndScreenView));
		Add("CountDown", typeof(RacingCountdownView));
		foreach (var image in new[] { "ImageFX1", "ImageFX2", "Image1", "Image2", "Image3", "ImageGo" })
			Add("CountDown/" + image, typeof(Image));
		Add("MultiSliderRacing", typeof(MultiSlider));
		Add("Carousel", typeof(Animator), typeof(CarouselView));
		foreach (var image in new[] { "Image0", "Image1", "TextBack" })
			Add("Carousel/" + image, typeof(Image));
		Add("Carousel/Text", typeof(Text));
		Add("Carousel/StartButton", typeof(Button));
		Add("Carousel/StartButton/StartText", typeof(Text));
		return new GameObject("Program").AddComponent<Program>();
	}

	static GameObject Add(string path, params Type[] components)
	{
		var t = Player.transform;
		foreach (var name in path.Split('/'))
		{
			var child = t.Find(name);
			if (child == null)
			{
				child = new GameObject(name).transform;
				child.parent = t;
			}
			t = child;
		}
		foreach (var c in components)
			t.gameObject.AddComponent(c);
		return t.gameObject;
	}
}
