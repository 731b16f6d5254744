/*
 * Queues assistant dialog actions in response to assistant events and plays them one at a time. An
 * incoming event first passes execution-type and frequency checks. If it passes, it is marked as
 * played and appended to a queue. Update starts the queue head as a coroutine only when nothing is
 * executing and the dialog cooldown has elapsed since the last action ended. While an action
 * plays, it polls each frame for a targeted or global interruption, and the working state is
 * mirrored to the view model to block transitions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using App;
using App.Controllers;
using App.Data;
using App.Views;
using Unity.Components.Logs;
using UnityEngine;

public class Assistant : ActiveComponent
{
    [SceneBind]
    private DialogsController _dialogs;
    
    [SceneBind]
    private SubtitlesView _sview;
    
    [SceneBind]
    private AssistantView _assistantView;
    
    [SceneBind]
    private AssistantProxy _assistantProxy;
    
    /// <summary>
    /// Holds, per action, the earliest time it may be queued again; written when a Cooldown action
    /// is dequeued.
    /// </summary>
    private Dictionary<AssistantAction, float> _cooldowns = new Dictionary<AssistantAction, float>();
    private HashSet<AssistantEvent> _interruptions = new HashSet<AssistantEvent>();
    /// <summary>
    /// Minimum gap in seconds between the end of one action and the start of the next.
    /// </summary>
    private float _dialogsCooldown = 2f;
    private bool _allInterrupted;
    private bool _isExecuting;
    private float _lastEndedTime;
    private HashSet<AssistantEvent> _playedThisSession = new HashSet<AssistantEvent>();
    private List<AssistantAction> _actions = new List<AssistantAction>();

    public DialogsController Dialogs => _dialogs;

    public bool IsWorking => _isExecuting || _actions.Count > 0;

    protected override void OnInit()
    {
        // Binding must come first, because the Init calls below use the bound fields.
        SceneBindContainer.BindObjects(this);

        _assistantProxy.Init(this);
        _dialogs.Init();
        _sview.Init();
        _assistantView.Init();

        _viewModel.InterruptionInput.AddListener(InterruptAll);
        _viewModel.AssistantEvent.AddListener(OnAssistantEvent);

        _model.ComplexitySelectedEvent.AddListener(OnComplexitySelected);
    }

    private void OnComplexitySelected()
    {
        if (Logic.IsTutorial(_model))
        {
            _assistantView.SetTutorialEnvironment();
        }
    }

    /// <summary>
    /// In tutorial mode, Win is swapped for WinTutorial so a separate data entry is looked up;
    /// other events pass through unchanged.
    /// </summary>
    private static AssistantEvent TryToAdaptEvent(AssistantEvent ev)
    {
        if (Logic.IsTutorial(_model))
        {
            if (ev == AssistantEvent.Win)
                return AssistantEvent.WinTutorial;
        }

        return ev;
    }

    /// <summary>
    /// Runs when the action is queued, not when it finishes, so an action later dropped by
    /// InterruptAll still counts as played.
    /// </summary>
    private void MarkActionAsPlayed(AssistantAction action)
    {
        if (action.ExecType == AssistantExecutionType.AlwaysMediumOncePerUserOther)
        {
            _model.PersistentModel.PlayedAssistantEvents.TryAdd(action.Event);
        }

        _playedThisSession.TryAdd(action.Event);
    }

    private void OnAssistantEvent(AssistantEvent ev)
    {
        AssistantEvent ae = TryToAdaptEvent(ev);

        AssistantAction action = _staticData.GetAssistantAction(ae);
        
        if (action == null)
        {
            Log.Debug("unable to exec assistant event, no data found for '{0}'", ev);
            return;
        }

        // Rejected actions are dropped silently and are not recorded as played.
        if (IsActionActual(action))
        {
            MarkActionAsPlayed(action);
            _actions.Add(action);
            UpdatePublicWorkingState();
        }
    }

    private void UpdatePublicWorkingState()
    {
        // Scene transitions stay blocked while an action is queued or running.
        _viewModel.IsTransitionAllowed = !IsWorking;
    }

    private void Update()
    {
        // For example, if the last action ended at 10.0, the next queued one starts on the first
        // frame after 12.0.
        if (_actions.Count > 0 && !_isExecuting
            && Time.time > _lastEndedTime + _dialogsCooldown)
        {
            AssistantAction action = _actions[0];
            _actions.RemoveAt(0);
            
            if (action.PlayFreq == DialogSequenceFreq.Cooldown)
            {
                // The cooldown clock starts at dequeue time: with Value 5 and a start at 20.0,
                // CheckFreq rejects the action until 25.0.
                _cooldowns.TryAdd(action, 0);
                _cooldowns[action] = Time.time + action.Value;
            }
            
            StartCoroutine(ExecAction(action));
        }

        UpdatePublicWorkingState();
    }

    public IEnumerator ExecAction(AssistantAction action)
    {
        _isExecuting = true;
        _assistantView.TryToShowAction(action);

        StartCoroutine(_dialogs.PlayFromToDialogs(action.StartId, action.EndId, action.PlayType));

        // The loop waits at least one frame before checking IsPlaying, giving the dialog coroutine
        // time to start.
        do {
            yield return new WaitForEndOfFrame();

            if (MarkInterruptedIfSo(action))
            {
                Log.Debug("assistant: interrupted {0}", action.Event);
                _dialogs.TryToInterrupt();
                break;
            }

        } while (_dialogs.IsPlaying);
        
        _assistantView.TryToHideAction(action);
        _isExecuting = false;

        // Pending targeted interruptions survive while more actions are queued, so they can still
        // hit a later action for that event.
        if (_actions.Count == 0)
        {
            _interruptions.Clear();
        }

        _lastEndedTime = Time.time;
    }
    
    public void TryToInterrupt(AssistantEvent ev)
    {
        // Interruptions are only recorded while something is queued or running, so a stale request
        // cannot cancel a future action.
        if (_actions.Count > 0 || IsWorking)
        {
            _interruptions.TryAdd(ev);
        }
    }

    public void InterruptAll()
    {
        Log.Debug("assistant: interrupt all");
        if (_actions.Count > 0)
        {
            _actions.Clear();
        }

        // The flag is set only during execution; otherwise it would cancel the next action to
        // start.
        if (_isExecuting)
        {
            _allInterrupted = true;
        }
    }

    /// <summary>
    /// Each interruption is consumed on the first match, so it stops exactly one action.
    /// </summary>
    private bool MarkInterruptedIfSo(AssistantAction action)
    {
        if (_allInterrupted)
        {
            _allInterrupted = false;
            return true;
        }

        if (_interruptions.Contains(action.Event))
        {
            _interruptions.Remove(action.Event);
            return true;
        }

        return false;
    }

    private bool IsActionActual(AssistantAction action)
    {
        return CheckExecType(action) && CheckFreq(action);
    }

    private bool CheckFreq(AssistantAction action)
    {
        // The same action already waiting in the queue is never queued twice.
        if (_actions.Contains(action))
        {
            return false;
        }

        if (action.PlayFreq == DialogSequenceFreq._Invalid)
        {
            return true;
        }
        
        if (action.PlayFreq == DialogSequenceFreq.OncePerSession)
        {
            return !IsPlayedForThisSession(action);
        }

        if (action.PlayFreq == DialogSequenceFreq.Cooldown)
        {
            // A missing entry leaves cooldown at 0, so the first play passes as soon as Time.time
            // is positive.
            _cooldowns.TryGetValue(action, out var cooldown);
                
            return Time.time > cooldown;
        }

        if (action.PlayFreq == DialogSequenceFreq.Probably)
        {
            // Value acts as a probability; with Value 0.3, about 30% of events pass.
            return UnityEngine.Random.value <= action.Value;
        }

        return false;
    }

    private bool CheckExecType(AssistantAction action)
    {
        if (action.ExecType == AssistantExecutionType.Always)
        {
            return true;
        }

        if (action.ExecType == AssistantExecutionType.Tutorial)
        {
            return Logic.IsTutorial(_model);
        }

        // Never plays in tutorial, always plays on medium, and otherwise plays only if it is
        // absent from the persistent played set.
        if (action.ExecType == AssistantExecutionType.AlwaysMediumOncePerUserOther)
        {
            if (Logic.IsTutorial(_model))
                return false;

            if (Logic.IsMedium(_model))
                return true;
            
            return !IsPlayedForThisUser(action);
        }

        // The final fallback allows only NotTutorial outside the tutorial; any other exec type is
        // rejected.
        return action.ExecType == AssistantExecutionType.NotTutorial && Logic.IsTutorial(_model) == false;
    }

    private bool IsPlayedForThisSession(AssistantAction action)
    {
        return _playedThisSession.Contains(action.Event);
    }

    private bool IsPlayedForThisUser(AssistantAction action)
    {
        return _model.PersistentModel.PlayedAssistantEvents.Contains(action.Event);
    }
}
