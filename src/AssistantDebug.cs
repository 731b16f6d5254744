/*
 * Provides a standalone test harness that builds fresh models from loaded static data on easy
 * complexity and then initializes the assistant. Its GUI either runs a static-data action directly
 * through ExecAction, bypassing the queue, the checks and the cooldown, or raises an event through
 * the view model so it takes the normal queued path.
 */
using System;
using App;
using App.Data;
using UnityEngine;

public class AssistantDebug : ActiveComponent
{
    [SceneBind]
    private Assistant _assistant;

    private bool _dialogsMode;

    private Vector2 _pos = Vector2.zero;

    private void Start()
    {
        SceneBindContainer.BindObjects(this);
        
        var staticData = Program.LoadStaticData();
        
        // Shared models must exist before _model is used on the next line and before any Init
        // call.
        ActiveComponent.InitGeneralComponents(new App.Models.Model(), null, null, new App.Models.ViewModel(), staticData);

        _model.ComplexitySet = _staticData.GetSet(Complexity.Easy);

        Init();
        _assistant.Init();
    }

    private void OnGUI()
    {
        _dialogsMode = GUILayout.Toggle(_dialogsMode, "Test Dialogs");

        _pos = GUILayout.BeginScrollView(_pos);
        
        if (_dialogsMode)
        {
            foreach (var e in _staticData.Assistant)
            {
                if (GUILayout.Button(e.Event.ToString()))
                {
                    // The action runs immediately, even if another action is already executing.
                    StartCoroutine(_assistant.ExecAction(e));
                }
            }
        }
        else
        {
            foreach (AssistantEvent e in Enum.GetValues(typeof(AssistantEvent)))
            {
                if (GUILayout.Button(e.ToString()))
                {
                    _viewModel.AssistantEvent.Invoke(e);
                }
            }
        }

        GUILayout.EndScrollView();
    }
}
