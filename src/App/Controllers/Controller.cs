/*
 * Drives the app's scenario cycle. OnInit binds and initialises the scene subsystems and registers
 * one state controller per scenario state, and Run starts the loop. Each loaded level runs
 * OnLevelLoaded, which sets the model state and fades the picture in. When a state controller
 * raises StateDone, DoneState fades out, detaches anchors, picks the next level and state, and
 * loads that level, which brings control back to OnLevelLoaded. _nowLoadingState carries the
 * chosen state across the load, and exit and restart use the same fade-out before quitting or
 * relaunching.
 */
namespace App.Controllers
{
	using Data;
	using System.Collections;
	using StartMenu;
	using Unity.Components.Events;
	using Unity.Components.Scene;
	using Unity.Components.Logs;
	using Unity.Components.SoundsManager;
	using UnityEngine;
	using Meta;
	using Racing;
	using System.Collections.Generic;

	public class Controller : ActiveComponent
	{
		[SceneBind]
		SoundProxy _soundProxy  = null;
		
		[SceneBind]
		OVRSwitcher _ovrSwitcher = null;

		[SceneBind]
		PauseMenuController _pause  = null;
		
		[SceneBind]
		Assistant _assistant = null;
		
		[SceneBind]
		SceneFactory _sceneFactory = null;
		
		[SceneBind("Player")]
		Transform _player = null;
		
		[SceneBind]
		Stats.AnalyticsController _analyticsController = null;
		
		[SceneBind]
		InputController _input = null;
		
		[SceneBind]
		AimController _aim = null;
		
		[SceneBind]
		StartMenuController _startMenu = null;
		
		[SceneBind]
		MetaGameController _meta = null;
		
		[SceneBind]
		RacingController _racing = null;
		
		[SceneBind]
		AchievementsController _achievement = null;
		
		[SceneBind]
		LogicEvents.LogicEventsManager _logicEvents = null;
		
		[SceneBind]
		PlayerTimeReporter _playerTime = null;

		/// <summary>
		/// Maps each scenario state to the controller that is enabled while that state is current;
		/// Loading has no entry, so OnStateChanged enables and disables nothing for it.
		/// </summary>
		Dictionary<ScenarioState, StateController> _sceneControllers = new Dictionary<ScenarioState, StateController>();
		
		List<SceneAnchor> _attached = new List<SceneAnchor>();
		
		/// <summary>
		/// Set by Run; until then the level-loaded messages return without doing anything.
		/// </summary>
		bool _started = false;
		
		/// <summary>
		/// Target state for the next level load, chosen in DoneState and applied in OnLevelLoaded
		/// after the level arrives.
		/// </summary>
		ScenarioState _nowLoadingState;

		protected override void OnInit()
		{
			// Fields must be bound first, because every Init call below uses them.
			SceneBindContainer.BindObjects(this);
			
			_assistant.Init();
			_analyticsController.Init();
			
			_pause.Init();
			_input.Init();
			_achievement.Init();
			_soundProxy.Init();
			_ovrSwitcher.Init();
			_logicEvents.Init();
			_playerTime.Init();
			
			// The player object is kept alive across level loads.
			Utils.SceneData.MakeObjectPersistent(_player.gameObject);
			
			_sceneControllers.Add(ScenarioState.StartMenu, _startMenu);
			_sceneControllers.Add(ScenarioState.MetaStrategy, _meta);
			_sceneControllers.Add(ScenarioState.Racing, _racing);
			foreach (KeyValuePair<ScenarioState, StateController> c in _sceneControllers)
			{
				c.Value.Init();
				// Every state controller starts disabled, and OnStateChanged later enables only
				// the current one.
				c.Value.Disable();
				c.Value.StateDone.AddListener(OnStateDone);
			}
			
			_model.StateChanged.AddListener(OnStateChanged);
		}
		
		void OnDestroy()
		{
			_model.StateChanged.RemoveListener(OnStateChanged);
			
			foreach (var c in _sceneControllers)
			{
				c.Value.StateDone.RemoveListener(OnStateDone);
			}
		}

		/// <summary>
		/// Disables the controller of the state being left, then enables the controller of the
		/// state being entered; a state with no controller is skipped on either side.
		/// </summary>
		void OnStateChanged(ScenarioState from, ScenarioState to)
		{
			StateController sender;
			
			if (_sceneControllers.TryGetValue(from, out sender))
			{
				sender.Disable();
			}
			if (_sceneControllers.TryGetValue(to, out sender))
			{
				sender.Enable();
			}
		}
		
		public void Run()
		{
			Log.Debug("controller run #{0}", GetInstanceID());
			
			_aim.Init();
			_aim.Disable();
			// Loading makes OnLevelLoaded go straight to DoneState, which then selects the start
			// menu in the metagame level.
			_nowLoadingState = ScenarioState.Loading;
			_started = true;
			
			// Enters the level-loaded path directly for the scene that is already open.
			OnLevelWasLoaded(0);
		}

		/// <summary>
		/// Unity message raised after a level load, including each load that DoneState starts.
		/// </summary>
		void OnLevelWasLoaded(int level)
		{
			if (_started == false)
			{
				return;
			}
			StartCoroutine(OnLevelLoaded());
		}
		
		IEnumerator OnLevelLoaded()
		{
			Log.Debug("controller: level '{0}' was loaded, state {1}",
				Application.loadedLevelName, _nowLoadingState);
			
			AttachAnchors();
			
			Utils.SceneData.RefreshPersistentObjects();
			
			if (_nowLoadingState == ScenarioState.Loading)
			{
				_model.UpdateState(_nowLoadingState);
				OnStateDone(null);
				
				yield break;
			}
			
			if (_nowLoadingState == ScenarioState.StartMenu)
			{
				_model.UpdateState(_nowLoadingState);
			}
			else if (_nowLoadingState == ScenarioState.MetaStrategy)
			{
				_model.UpdateState(_nowLoadingState);
			}
			else if (_nowLoadingState == ScenarioState.Racing)
			{
				_model.UpdateState(_nowLoadingState);
			}
			
			// Waits two frames after the state change before reading the controller's
			// IsVisualUpdateRequired.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			// Fades in by default when the current state has no registered controller.
			bool requireTransition = true;
			StateController sender;
			if (_sceneControllers.TryGetValue(_model.State, out sender))
			{
				requireTransition = sender.IsVisualUpdateRequired;
			}
			
			// Recenters the view on entering the start menu, unless Logic.IsRestarted reports true
			// for the model.
			if (!Logic.IsRestarted(_model) && _nowLoadingState == ScenarioState.StartMenu)
			{
				OVRSwitcher.Recenter();
			}

			if (requireTransition)
			{
				yield return StartCoroutine(_view.PlayFadeIn(_staticData.Config.FadeLength));
				
				_view.RemoveFades();
			}
			
			// Signals that the picture is ready, whether or not a fade-in ran.
			_viewModel.PictureReady.Invoke();
		}

		IEnumerator DoneState()
		{
			// Fades out only when the view is not already faded, so an earlier fade is not played
			// twice.
			if (!_view.IsFaded())
			{
				_viewModel.SceneFadeStarted.Invoke();
				yield return StartCoroutine(_view.PlayFadeOut(_staticData.Config.FadeLength));
				_viewModel.SceneFadeded.Invoke();
			}
			
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			
			Log.Debug("controller: state {0} done", _model.State);
			
			DettachAnchors();
			
			Utils.SceneData.RefreshPersistentObjects();
			_view.AppearHiddenObjects();
			
			Log.Debug("controller: selecting level & state");
			string levelName = string.Empty;
			// Loading goes to StartMenu and Racing goes to MetaStrategy, both in the metagame
			// level. StartMenu goes to MetaStrategy in the same level, and MetaStrategy goes to
			// Racing in the racing level.
			switch (_model.State)
			{
				case ScenarioState.Loading:
					_nowLoadingState = ScenarioState.StartMenu;
					levelName = "metagame";
					break;
				case ScenarioState.StartMenu:
					_nowLoadingState = ScenarioState.MetaStrategy;
					levelName = "metagame";
					break;
				case ScenarioState.MetaStrategy:
					_nowLoadingState = ScenarioState.Racing;
					levelName = "racing";
					break;
				case ScenarioState.Racing:
					_nowLoadingState = ScenarioState.MetaStrategy;
					levelName = "metagame";
					break;
			}
			
			Log.Debug("controller: loading level={0} state={1}",
				levelName, _nowLoadingState);
			
			Application.LoadLevel(levelName);
		}
		
		/// <summary>
		/// Listener on every state controller's StateDone. The sender is ignored, which is why the
		/// Loading path can pass null.
		/// </summary>
		public void OnStateDone(StateController sender)
		{
			StartCoroutine(DoneState());
		}
		
		void AttachAnchors()
		{
			_attached = SceneAnchor.AttachAnchors();
		}
		
		void DettachAnchors()
		{
			SceneAnchor.DettachAnchors(_attached);
			// Clears the list so the next AttachAnchors starts from empty.
			_attached.Clear();
		}
		
		public void ExitApp()
		{
			StartCoroutine(ExitAppInner());
		}

		IEnumerator ExitAppInner()
		{
			// Destroys the object with this name, if the scene has one, before fading out and
			// quitting.
			GameObject manager = GameObject.Find("SteamManager");
			if (manager != null)
			{
				Destroy(manager);
			}
			if (!_view.IsFaded())
			{
				_viewModel.SceneFadeStarted.Invoke();
				yield return StartCoroutine(_view.PlayFadeOut(_staticData.Config.FadeLength));
			}
			Application.Quit();
		}
		
		public void RestartApp(bool gameEnded)
		{
			if (!gameEnded)
			{
				// An unfinished game appends a null entry to the instance results before
				// relaunching.
				_model.InstanceModel.Results.Add(null);
			}
			StartCoroutine(RestartAppInner());
		}
		
		IEnumerator RestartAppInner()
		{
			if (!_view.IsFaded())
			{
				_viewModel.SceneFadeStarted.Invoke();
				yield return StartCoroutine(_view.PlayFadeOut(_staticData.Config.FadeLength));
			}
			
			Relauncher.Relaunch();
		}
	}
}
