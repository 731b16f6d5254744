/*
 * Fires one-shot scripted dialog events when game conditions are met. LogicEventsManager gathers
 * every LogicEvent in the scene on init and subscribes to model events for scenario state, player
 * time, score and game results. It caches the latest value from each one and re-evaluates all
 * events after every change. An event passes when each of its active conditions passes. It is then
 * disabled and its start-to-end dialog range plays as a coroutine, so it fires at most once while
 * it stays disabled. Listeners are removed on destroy.
 */
using App.Data;
using App.Models;
using Unity.Components.Logs;
using System.Collections.Generic;
using UnityEngine;

namespace App.Controllers.LogicEvents
{
    /// <summary>
    /// Base for the event conditions. A condition is checked only when Active is true; otherwise
    /// LogicEventsManager.IsPassed skips it.
    /// </summary>
    public class Condition
    {
        public bool Active;
    }

    [System.Serializable]
    public class StarCondition : Condition
    {
        public string DisplayName = "StarCondition";
        public int MinStarCount = 0;
        public int MaxStarCount = 0;

        /// <summary>
        /// Inclusive range check: with Min 2 and Max 3, a count of 3 passes and 4 fails. The
        /// defaults 0 and 0 pass only a count of 0, and a Min above Max passes nothing.
        /// </summary>
        public bool IsPassed(int starCount)
        {
            return (starCount <= MaxStarCount) && (starCount >= MinStarCount);
        }
    }


    [System.Serializable]
    public class StateCondition : Condition
    {
        public string DisplayName = "StateCondition";
        public ScenarioState StateRequired = ScenarioState.Loading;

        public bool IsPassed(ScenarioState state)
        {
            return StateRequired == state;
        }
    }

    [System.Serializable]
    public class TimeCondition : Condition
    {
        public string DisplayName = "TimeCondition";
        public float MainAnimTimeRequired;
        public float MaxMainAnimTimeRequired;

        /// <summary>
        /// A MaxMainAnimTimeRequired of exactly 0 means there is no upper bound. With Min 5 and Max
        /// 0, time 12 passes. With Min 5 and Max 10, time 12 fails and 7 passes.
        /// </summary>
        public bool IsPassed(float time)
        {
            if (MaxMainAnimTimeRequired == 0)
            {
                return MainAnimTimeRequired <= time;
            }
            else
            {
                return (MainAnimTimeRequired <= time) && (time <= MaxMainAnimTimeRequired);
            }
        }
    }

    [System.Serializable]
    public class LastSegmentScoreCondition : Condition
    {
        public string DisplayName = "LastSegmentScore";
        public int ScoreAtLastSegmentRequired;

        public bool IsPassed(int score)
        {
            return ScoreAtLastSegmentRequired <= score;
        }
    }

    public class LogicEvent : MonoBehaviour
    {
        public string DisplayName = "GameStateEvent";
        public StateCondition StateCondition = new StateCondition();
        public TimeCondition TimeCondition = new TimeCondition();
        public LastSegmentScoreCondition LastSegmentScoreCondition = new LastSegmentScoreCondition();
        public StarCondition StarCondition = new StarCondition();

        public string StartDialog;
        public string EndDialog;

        /// <summary>
        /// An empty Start gives the component the enabled checkbox in the Unity inspector. Enabled
        /// is the flag the manager reads to decide whether the event may still fire.
        /// </summary>
        void Start()
        {
        }
    }

    public class LogicEventsManager : ActiveComponent
    {
        [SceneBind]
        private DialogsController _dialogs;
        /// <summary>
        /// Filled once in OnInit, so LogicEvents created later are never added. Fired events stay
        /// in the list and are skipped by their enabled check.
        /// </summary>
        private List<LogicEvent> _activeEvents = new List<LogicEvent>();
        private ScenarioState _state;
        private float _time;
        private int _score;
        private bool _subscribed;
        private int _starsCount;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
            _activeEvents.AddRange(FindObjectsOfType<LogicEvent>());

            Log.Debug("GameStateEvents init, {0} events found", _activeEvents.Count);

            _model.StateChanged.AddListener(ScenarioStateChanged);
            _model.PlayerTimeChanged.AddListener(TimeChanged);
            _model.ScoreValueChanged.AddListener(ScoreChanged);
            _model.GameResultsCalculated.AddListener(StarsCountChanged);

            _subscribed = true;
        }

        /// <summary>
        /// The stars value is taken from GameResults.Score, which MetaGameController sets to the
        /// final score, or 0 on a loss.
        /// </summary>
        private void StarsCountChanged(GameResults result)
        {
            _starsCount = result.Score;
            TryToExecuteEvents();
        }

        private void TimeChanged()
        {
            _time = _model.PlayerTime;
            TryToExecuteEvents();
        }

        private void ScoreChanged()
        {
            _score = _model.ScoreValue;
            TryToExecuteEvents();
        }

        private void ScenarioStateChanged(ScenarioState old, ScenarioState value)
        {
            _state = value;
            TryToExecuteEvents();
        }

        /// <summary>
        /// Conditions are combined with AND: the first active, non-null condition that fails
        /// returns false. An event with no active conditions returns true, so it fires on the first
        /// change of any tracked value.
        /// </summary>
        private bool IsPassed(LogicEvent ev, ScenarioState state, float time, int score, int stars)
        {
            if (ev.StateCondition != null && ev.StateCondition.Active && !ev.StateCondition.IsPassed(_model.State))
            {
                return false;
            }

            if (ev.TimeCondition != null && ev.TimeCondition.Active && !ev.TimeCondition.IsPassed(time))
            {
                return false;
            }

            if (ev.LastSegmentScoreCondition != null && ev.LastSegmentScoreCondition.Active && !ev.LastSegmentScoreCondition.IsPassed(score))
            {
                return false;
            }

            if (ev.StarCondition != null && ev.StarCondition.Active && !ev.StarCondition.IsPassed(stars))
            {
                return false;
            }

            return true;
        }

        public int TryToExecuteEvents()
        {
            int executed = 0;

            foreach (var ev in _activeEvents)
            {
                if (ev.enabled && IsPassed(ev, _state, _time, _score, _starsCount))
                {
                    Log.Debug("executing logic event '{0}'", ev.DisplayName);

                    // Disabled before the dialog starts so that later value changes cannot fire
                    // the same event again.
                    ev.enabled = false;

                    StartCoroutine(_dialogs.PlayFromToDialogs(ev.StartDialog, ev.EndDialog));

                    executed++;
                }
            }

            if (executed > 0)
            {
                Log.Debug("{0} logic events executed", executed);
            }

            return executed;
        }


        #region Unity

        void OnDestroy()
        {
            TryToUnsubscribe();
        }

        #endregion

        /// <summary>
        /// Guarded by _subscribed so that a component destroyed before OnInit ran does not remove
        /// listeners it never added.
        /// </summary>
        private void TryToUnsubscribe()
        {
            if (_subscribed)
            {
                _model.StateChanged.RemoveListener(ScenarioStateChanged);
                _model.PlayerTimeChanged.RemoveListener(TimeChanged);
                _model.ScoreValueChanged.RemoveListener(ScoreChanged);
                _model.GameResultsCalculated.RemoveListener(StarsCountChanged);
                _subscribed = false;
            }
        }
    }
}
