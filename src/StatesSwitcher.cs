/*
 * Maps triggers to scenario states. Once the model is available, each Items entry subscribes to
 * its trigger's OnEnter. Entering that trigger then pushes every state listed for it to the model,
 * in list order. Start and each Update retry initialization until _model is set, after which it
 * runs only once.
 */
using System;
using System.Collections.Generic;
using App.Data;
using UnityEngine;
using Unity.Components.Logs;
using Unity.Components.Events;

public class StatesSwitcher : ActiveComponent
{

  [Serializable]
  public class StateSwitch
  {
    public ScenarioState State;
    public Trigger Trigger;
  }

  public List<StateSwitch> Items = new List<StateSwitch>();

  Dictionary<Trigger, List<StateSwitch>> _switchers = new Dictionary<Trigger, List<StateSwitch>>();

  private bool _isInited = false;

  private void TryToInit()
  {
    if (_isInited)
    {
      return;
    }

    if (_model != null)
    {
      _isInited = true;

      foreach (var i in Items)
      {
        // Entries that share a trigger are grouped under one key and keep their Items order.
        if (!_switchers.ContainsKey(i.Trigger))
        {
          _switchers.Add(i.Trigger, new List<StateSwitch>());
        }

        _switchers[i.Trigger].Add(i);

        i.Trigger.OnEnter.AddListener(OnTrigger);
      }
    }
  }

  void OnTrigger(Trigger sender)
  {
    foreach (var s in _switchers[sender])
    {
      Log.Debug("changing state to {0} by trigger {1}", s.State, s.Trigger.name);
      _model.UpdateState(s.State);
    }
  }

  void OnDestroy()
  {

  }

  void Update()
  {
    TryToInit();
  }

  void Start()
  {
    TryToInit();
  }

}
