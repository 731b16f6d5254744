/*
 * Turns keyboard, mouse, gamepad and touch input into view-model events each frame while the
 * component is enabled. Escape and the pause button open the pause menu, and clicks are reported
 * with their position. A left click or gamepad button 1 or 17 interrupts a skippable activity.
 * Static helpers read touch steering and whether a gamepad is present.
 */
namespace App.Controllers
{
	using StartMenu;
	using UnityEngine;
	using UnityEngine.EventSystems;
	using UnityEngine.UI;
	using UnityEngine.XR;
	using Unity.Components.Logs;

	public class InputController : ActiveComponent
	{
		[SceneBind("ScreenUI/PauseButton")]
		Button _pauseButton = null;

		protected override void OnInit()
		{
			base.OnInit();
			
			SceneBindContainer.BindObjects(this);
			
			foreach (string gamepad in Input.GetJoystickNames())
			{
				Log.Debug("gamepad: {0}", gamepad);
			}
			
			// The pause button is optional; without it, only Escape pauses.
			if (_pauseButton != null)
			{
				_pauseButton.onClick.AddListener(HandlePauseCall);
			}
		}

		void HandlePauseCall()
		{
			_viewModel.PauseMenuInput.Invoke();
		}
		
		/// <summary>
		/// True during a skippable cut scene or while transitions are not allowed; only then does
		/// HandleActivityInterruption raise InterruptionInput.
		/// </summary>
		bool IsInterruptibleActivityLive()
		{
			return _viewModel.IsSkippableCutScenePlaying || !_viewModel.IsTransitionAllowed;
		}
		
		bool HandleActivityInterruption()
		{
			bool result = IsInterruptibleActivityLive();
			if (result)
			{
				_viewModel.InterruptionInput.Invoke();
			}
			
			return result;
		}

		void Update()
		{
			if (IsEnabled == true)
			{
				if (Input.GetMouseButtonDown(0))
				{
					_viewModel.ClickInput.Invoke(Input.mousePosition);
				}
				
				if (Input.GetKeyDown(KeyCode.JoystickButton1) || Input.GetKeyDown(KeyCode.JoystickButton17))
				{
					HandleActivityInterruption();
				}

				bool isLeftButtonDown = Input.GetMouseButtonDown(0);
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					HandlePauseCall();
				}
				
				if (isLeftButtonDown)
				{
					HandleActivityInterruption();
				}
				
				if (Debug.isDebugBuild)
				{
					if (Input.GetKeyDown(KeyCode.F10))
					{
						// Writes to a screenshots folder one level above the data path.
						Unity.Tools.ScreenShotsTool.ShotRealSize(string.Format("{0}{1}..{1}screenshots{1}shot",
							Application.dataPath, System.IO.Path.DirectorySeparatorChar), "png");
					}
				}
				
				if (Input.GetKeyDown(KeyCode.Space))
				{
					OVRSwitcher.Recenter();
				}
				
				if (Input.GetKeyDown(KeyCode.M))
				{
					XRSettings.showDeviceView = !XRSettings.showDeviceView;
				}
			}
		}
		
		/// <summary>
		/// Maps the first touch's x to the range -1..1. On a 1000-pixel screen, x = 750 gives 0.75,
		/// then 2 × 0.25 = 0.5; with no touch the result is 0.
		/// </summary>
		public static float GetTouchInput()
		{
			float input = 0;
			if (Input.touchCount > 0)
			{
				Touch touch = Input.touches[0];
				float percent = touch.position.x;
				percent /= Screen.width;
				input = 2.0f * (percent - 0.5f);
			}
			
			return input;
		}
		
		public static bool IsGamepad()
		{
			string[] gamepads = Input.GetJoystickNames();
			return (gamepads != null && gamepads.Length > 0);
		}
	}
}
