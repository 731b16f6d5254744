/*
 * Runs one racing gameplay step. When enabled, it additively loads the scene for the current
 * step's meta object type and instantiates a pipe prefab picked for that type. It then generates
 * racing objects along the pipe, prepares a RacingResult and hands both to the PipeRacer. Racing
 * waits for the view model's PictureReady event, which may first play a tutorial effect; a
 * four-second countdown then starts the music and the racer. While the racer moves, Update feeds
 * its progress to the slider. When the racer reports Done, the result is scored and applied to the
 * model, and the state finishes at once on a loss or after the end screen on a win.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App.Data;
using App.Models;
using App.Views;
using App.Views.Racing;
using Unity.Components.Events;
using Unity.Components.Logs;
using Unity.Components.Scene;
using UnityEngine;
using Random = System.Random;
using Unity.Components.SoundsManager.Tools;
using Unity.Components.SoundsManager;
using Utils.Splines.Pipes;

namespace App.Controllers.Racing
{
	public class RacingController : StateController {

		public const string PIPE_OBJECT_NAME = "__pipe__";
		public const string CONTAINER_OBJECT_NAME = "__racing_objects__";

		/// <summary>
		/// Maps a meta object type to the pipe prefabs it may use; Pipe holds the prefab picked for
		/// the current race and is not serialized.
		/// </summary>
		[System.Serializable]
		public class PipeSet {
			public MetaObjectType MetaObjectType;
			[NonSerialized][HideInInspector]
			public GameObject Pipe;

			public List<GameObject> Pipes = new List<GameObject>();
		}

		/// <summary>
		/// Searched in order by GetPipesSet, so when two entries share a type the first one wins.
		/// </summary>
		public List<PipeSet> PipesSets = new List<PipeSet>();

		[SceneBind]
		private ResourcesView _resourcesView;

		[SceneBind]
		private RacingGenerator _generator;

		[SceneBind("RacingEndScreen", logException: true)]
		private RacingEndScreenView _racingEndScreenView;

		[SceneBind("CountDown", logException: true)]
		private RacingCountdownView _racingCountdownView;

		[SceneBind("MultiSliderRacing", logException: true)]
		private MultiSlider _progressSlider;
		private GameStep _step;
		private Pipe _pipe;
		private PipeRacer _racer;
		private ComplexitySet _set;
		private RacingContainer _container;

		/// <summary>
		/// Anchors attached after the additive load; they are detached, deleted and cleared on
		/// disable.
		/// </summary>
		private List<SceneAnchor> _additiveAnchors;
		private IAudioSourceController _game;

		#region BinderHandlers

		protected override void OnInit() 
		{
			SceneBindContainer.BindObjects(this);

			_racingEndScreenView.Init();
			_racingCountdownView.Init();
			_progressSlider.Init();
			_racingCountdownView.Disable();

			_resourcesView.Init();
			Children.Add(_resourcesView);

			Children.Add(_progressSlider);

			SwitchChildren(false);
			_racingEndScreenView.Disable();

			_viewModel.RacingPauseRequest.AddListener(OnRacingPauseRequested);
			_viewModel.PictureReady.AddListener(OnPictureReady);

		}
		/// <summary>
		/// Returns the first set whose type matches, after storing a random prefab from its Pipes
		/// in set.Pipe. With no match it logs an error and falls back to a random set. The set
		/// object is shared, so its Pipe changes on every call.
		/// </summary>
		private PipeSet GetPipesSet(MetaObjectType type) {
			foreach (var set in PipesSets) {
				if (set.MetaObjectType == type)
				{
					set.Pipe = set.Pipes.GetRandomItem();
					return set;
				}
			}
			Log.Error("no PipeSet found for type {0}, taking random", type);
			PipeSet returnSet = PipesSets.GetRandomItem();
			returnSet.Pipe = returnSet.Pipes.GetRandomItem();
			return returnSet;
		}

		/// <summary>
		/// The scene to load is the type name in lowercase, loaded additively next to the current
		/// one.
		/// </summary>
		private void SetupPipeSet(MetaObjectType type) {
			PipeSet set = GetPipesSet(type);
			Log.Debug("level: {0} pipe: {1}", set.MetaObjectType, set.Pipe.name);
			Application.LoadLevelAdditive(set.MetaObjectType.ToString().ToLowerInvariant());
			Instantiate(set.Pipe);

			StartCoroutine(Anchor());
		}

		/// <summary>
		/// Waits two end-of-frame yields so the objects of the additively loaded scene exist before
		/// the anchors are attached.
		/// </summary>
		private IEnumerator Anchor() {
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();
			_additiveAnchors = SceneAnchor.AttachAnchors();
		}

		protected override void OnACEnabled() {
			SwitchChildren(true);
			_racingEndScreenView.Disable();

			// Peek reads the current step without removing it.
			_step = _model.GameplaySteps.Peek();
			_set = _model.ComplexitySet;

			SetupPipeSet(_step.Node.MetaObject.Data.Type);
			_pipe = Scene.Find<Pipe>();
			_pipe.name = RacingController.PIPE_OBJECT_NAME;                 

			// The container is built from both the complexity-wide and the step-specific racing
			// params; its TotalBonuses is copied into the result below.
			_container = _generator.Generate(_set.RacingParams, _step.RacingParams, _set.RacingObjectDistribution, _pipe);
			_container.name = RacingController.CONTAINER_OBJECT_NAME;

			_racer = Scene.Find<PipeRacer>();

			// Start time and points are kept so OnRacingDone can log before and after values.
			// Items gets one entry per model item, in the same order.
			_step.RacingResult = new RacingResult();
			_step.RacingResult.MetaObject = _step.Node.MetaObject;
			_step.RacingResult.StartOutrunTime = _model.Resources.Time;
			_step.RacingResult.StartPoints = _model.Resources.Points;
			_step.RacingResult.TotalBonuses = _container.TotalBonuses;
			_step.RacingResult.Resources = _model.Resources;
			_step.RacingResult.Items = new ItemType[_model.Items.Count];
			for (int i = 0; i < _model.Items.Count; i++)
			{
				_step.RacingResult.Items[i] = _model.Items[i].Data.Type;
			}

			// The music starts paused and only plays once the countdown ends.
			_game = Sound.PlayMusic("racing");
			_game.Pause();

			// The result is passed by ref. OnRacingDone later reads FailsCount and BonusesGathered
			// from this same result.
			_racer.Init(_pipe, _set.RacingParams, _step.RacingParams, ref _step.RacingResult, _container);
			// Removed again in OnRacingDone, so the handler runs at most once per registration.
			_racer.Done.AddListener(OnRacingDone);
		}

		/// <summary>
		/// Ignored while this controller is disabled. The three tutorial checks are tried in order.
		/// The first that holds plays its how-to effect and starts the countdown when the effect
		/// completes; if none holds, the countdown starts immediately.
		/// </summary>
		private void OnPictureReady() {
			if (!IsEnabled)
				return;

			if (Logic.IsRacingTutorial(_model))
				_view.PlayEffect(ComplexEffectType.RacingHowTo, () => StartCoroutine(CountdownAndStart()));
			else if (Logic.IsRacingControlTutorial(_model))
				_view.PlayEffect(ComplexEffectType.RacingControlHowTo, () => StartCoroutine(CountdownAndStart()));
			else if (Logic.IsShootingTutorial(_model))
				_view.PlayEffect(ComplexEffectType.ShootingHowTo, () => StartCoroutine(CountdownAndStart()));
			else
				StartCoroutine(CountdownAndStart());
		}

		/// <summary>
		/// Reaches the racer only while enabled and after OnACEnabled has found it.
		/// </summary>
		private void OnRacingPauseRequested(bool pause) {
			if (IsEnabled && _racer != null) {
				_racer.IsPaused = pause;
			}
		}

		/// <summary>
		/// Three countdown ticks and a go sound, one second apart, then one more second before the
		/// view hides: four seconds in all.
		/// </summary>
		private IEnumerator CountdownAndStart() {
			_viewModel.RacingCountdownStart.Invoke();
			_racingCountdownView.Enable();
			StartCoroutine(_racingCountdownView.Play());
		
			Sound.PlayUIRandom(SoundConfig.Countdown);
			yield return new WaitForSeconds(1);
			Sound.PlayUIRandom(SoundConfig.Countdown);
			yield return new WaitForSeconds(1);
			Sound.PlayUIRandom(SoundConfig.Countdown);
			yield return new WaitForSeconds(1);
			Sound.PlayUI(SoundConfig.CountdownGo);

			yield return new WaitForSeconds(1);
			_racingCountdownView.Disable();

			_game.UnPause();
			// Rewinds the track so it plays from its start.
			_game.Player.time = 0;
			_game.Player.Play();

			_viewModel.RacingCountdownDone.Invoke();

			_viewModel.IsMovingOnRacing = true;
			_racer.StartMoving();
		}

		/// <summary>
		/// Clearing the anchors after deleting them makes a second disable skip this step.
		/// </summary>
		protected override void OnACDisabled() {
			SwitchChildren(false);
			_racingEndScreenView.Disable();
			if (_additiveAnchors != null) {
				SceneAnchor.DettachAndDeleteAnchors(_additiveAnchors);
				_additiveAnchors = null;
			}
		}

		private void Update()
		{
			if (_racer != null && _racer.IsMoving) {
				// Progress is scaled by one minus GetEndT. For example, if GetEndT returns 0.1,
				// end is 0.9 and a T of 0.45 draws as 0.5.
				float end = 1 - _racer.GetEndT();
				float aliveT = _racer.T;
				float failedT = _racer.FailT;

				_progressSlider.Redraw((aliveT)/end, (failedT)/end);
			}
		}

        #endregion
		/// <summary>
		/// Fades the music out over 0.8 seconds and drops the reference, so a second call does
		/// nothing.
		/// </summary>
		private void StopSound()
		{
			if (_game != null)
			{
				_game.Stop(false, 0.8f);
				_game = null;
			}
		}

		private void OnDestroy()
		{
			StopSound();
		}

		private void OnRacingDone() {
			_viewModel.IsMovingOnRacing = false;
			_racer.Done.RemoveListener(OnRacingDone);

			StopSound();

			RacingResult result = _step.RacingResult;

			Log.Debug($"racing done: outrun {result.StartOutrunTime}->{result.Resources.Time} points {result.StartPoints}->{result.Resources.Points}");

			// A failed game scores zero and gets no session points. Otherwise the score comes from
			// fails and bonuses, and PointsPerSession is added to the result's resources before
			// ApplyRacingResults runs.
			bool loss = Logic.IsGameFailed(result.Resources);
			if (loss) {
				result.Score = 0;
			} else {
				result.Score = Logic.CalculateRacingScore(result.FailsCount, result.BonusesGathered, result.TotalBonuses, _set.RacingParams);

				result.Resources.Add(_set.RacingParams.PointsPerSession, 0, "points per session");
			}
			Log.Debug("racing done: score={0} fails={1} bonuses={2}/{3}", result.Score, result.FailsCount, result.BonusesGathered, result.TotalBonuses);

			Logic.ApplyRacingResults(_model, result);

			// Read from the model after ApplyRacingResults, so these values include its changes.
			result.EndPoints = _model.Resources.Points;
			result.EndOutrunTime = _model.Resources.Time;

			_model.FinishedGameplayStepsCount++;

			// Only a win shows the end screen, and its state completion is deferred to
			// WaitAndDone.
			if (!loss) {
				_racingEndScreenView.UpdateData(result);
				_racingEndScreenView.Enable();
				_viewModel.RacingEndScreenSwitched.Invoke(true);

				StartCoroutine(WaitAndDone());
			} else {
				FireStateDone();
			}
		}

		/// <summary>
		/// Checks every frame until IsTransitionAllowed is set, then waits five more seconds.
		/// FireStateDone does nothing if the controller was disabled in the meantime.
		/// </summary>
		private IEnumerator WaitAndDone() {
			do {
				yield return new WaitForEndOfFrame();
			} while (!_viewModel.IsTransitionAllowed);
			yield return new WaitForSeconds(5);
			FireStateDone();
		}
	}
}
