/*
 * Central game model that views and controllers observe through weak events. It holds the scenario
 * state, score, player time, items, the step stack, the selected complexity set, and the session
 * and persistent models. The ScoreValue, PlayerTime, SubtitlesIsOn and DialogsIsOn setters store
 * the value and then raise their own event on every assignment, even when the value is unchanged.
 * State changes only through UpdateState, which ignores a repeated state.
 */
using App.Data;
using UnityEngine;
using Unity.Components.Events;
using Unity.Components.Logs;
using ComplexitySet = App.Data.ComplexitySet;

namespace App.Models
{
	public class Model : Changable
	{
		/// <summary>
		/// Handlers receive the old state first, then the new one.
		/// </summary>
		public 	WeakEvent<ScenarioState, ScenarioState>     StateChanged = new WeakEvent<ScenarioState, ScenarioState>();
		public 	WeakEvent                                   ScoreValueChanged = new WeakEvent();
		public 	WeakEvent                                   PlayerTimeChanged = new WeakEvent();

		//
		
		public  ScenarioState                               State { get; private set; }
		
		//
		
		public 	MetaModel                                   MetaModel = new MetaModel();
		public 	Resources                                   Resources = new Resources();

		public 	System.Collections.Generic.List<Item>      		Items = new System.Collections.Generic.List<Item>();
		public 	System.Collections.Generic.Dictionary<ItemType, int>      ItemsCount = new System.Collections.Generic.Dictionary<ItemType, int>();
		public	WeakEvent<Item>    			  								ItemAddedEvent = new WeakEvent<Item>();
		
		/// <summary>
		/// A stack, so the most recent step is on top.
		/// </summary>
		public 	System.Collections.Generic.Stack<GameStep>  GameplaySteps = new System.Collections.Generic.Stack<GameStep>();

		public 	ComplexitySet                               ComplexitySet;
		
		public	WeakEvent                  							ComplexitySelectedEvent = new WeakEvent();

		public  InstanceModel                               InstanceModel = new InstanceModel();
		public  PersistentModel                             PersistentModel = new PersistentModel();

		private int                                         _scoreValue;
		/// <summary>
		/// Setting the same score again still raises ScoreValueChanged.
		/// </summary>
		public  int                                         ScoreValue
		{
			get
			{
				return _scoreValue;
			}
			set
			{
				_scoreValue = value;
				ScoreValueChanged.Invoke();
			}
		}
		
		private float                                       _playerTime;
		/// <summary>
		/// Raises PlayerTimeChanged on every assignment, with no check for an equal value.
		/// </summary>
		public  float                                       PlayerTime
		{
			get
			{
				return _playerTime;
			}
			set
			{
				_playerTime = value;
				PlayerTimeChanged.Invoke();
			}
		}
		
		public  int                                         FinishedGameplayStepsCount;

		public  WeakEvent<GameResults>					    GameResultsCalculated = new WeakEvent<GameResults>();

		/// <summary>
		/// True only when LaunchNumber is exactly 1; a fresh PersistentModel has 0, so it is false
		/// until the number is set.
		/// </summary>
		public  bool                                        IsFirstLaunch { get { return PersistentModel.LaunchNumber == 1; } }
		
		public  WeakEvent                                   SubtitlesIsOnChanged = new WeakEvent();
		/// <summary>
		/// Subtitles and dialogs both start switched on.
		/// </summary>
		private bool                                        _subtitlesIsOn = true;
		public  bool                                        SubtitlesIsOn
		{
			get
			{
				return _subtitlesIsOn;
			}
			set
			{
				_subtitlesIsOn = value;
				SubtitlesIsOnChanged.Invoke();
			}
		}

		public  WeakEvent                                   DialogsIsOnChanged = new WeakEvent();
		private bool                                        _dialogsIsOn = true;
		public  bool                                        DialogsIsOn
		{
			get
			{
				return _dialogsIsOn;
			}
			set
			{
				_dialogsIsOn = value;
				DialogsIsOnChanged.Invoke();
			}
		}

		//
		// Public API
		//

		public void                 UpdateState(ScenarioState state)
		{
			// A repeated state is ignored: no log, no StateChanged and no Changed.
			if (State != state)
			{
				Log.Debug("model: state {0}->{1}", State, state);
				// The old state is saved because State is overwritten before handlers run.
				// Handlers that read State therefore already see the new value. Update then raises
				// the general Changed.
				var        oldState = State;
				State = state;
				StateChanged.Invoke(oldState, state);
				Update();
			}
		}
	}
}
