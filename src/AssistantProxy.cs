/*
 * Turns view-model and model notifications into assistant events. Init must run first: it reads
 * the low-time threshold from static data, keeps the assistant and subscribes one handler per
 * notification. Each handler checks the scenario state, tutorial or edu flags and the current tree
 * root, then invokes _viewModel.AssistantEvent with one or more AssistantEvent values. Fade
 * notifications and a closing carousel call _assistant.InterruptAll instead. _lowTime works as a
 * one-shot latch shared between Init and the resource-change handler.
 */
using App.Controllers;
using App.Data;
using App.Models;
using UnityEngine;

/// <summary>
/// Прокся для событий ассистанта, чтобы нагрузить скрипт моделью.
/// </summary>
public class AssistantProxy : ActiveComponent
{
    private Assistant _assistant;
    /// <summary>
    /// Holds the LowTime action whose Value is the time threshold; it is set to null once the event
    /// has fired, so the warning is raised at most once, and a null value turns the check off.
    /// </summary>
    private AssistantAction _lowTime;

    public void Init(Assistant assistant)
    {
        base.Init();
        _lowTime = _staticData.GetAssistantAction(AssistantEvent.LowTime);
        _assistant = assistant;
        _viewModel.PictureReady.AddListener(PictureReady);
        _viewModel.NewRootDrawed.AddListener(OnNewRootDrawed);
        _viewModel.ShopViewSwitched.AddListener(OnShopViewSwitched);
        _viewModel.CarouselItemDrawed.AddListener(OnCarouselItemDrawed);
        _viewModel.OvertipSwitched.AddListener(OnOvertipSwitched);
        // Both the start and the end of a scene fade interrupt whatever the assistant is doing.
        _viewModel.SceneFadeStarted.AddListener(InterruptBySceneFade);
        _viewModel.SceneFadeded.AddListener(InterruptBySceneFade);
        _viewModel.RacingCountdownStart.AddListener(OnRacingCountDownStart);
        _model.Resources.Changed.AddListener(OnMainResourcesChanged);
        _viewModel.CarouselSwitched.AddListener(OnCarouselSwitched);
        _viewModel.RacingEndScreenSwitched.AddListener(OnRacingEndScreenSwitched);
        _viewModel.StartFlight.AddListener(OnStartFlight);
        _viewModel.RootNodeEffectsPlayStart.AddListener(OnRootNodeEffectsPlayStart);
    }

    private void OnStartFlight()
    {
        _viewModel.AssistantEvent.Invoke(AssistantEvent.StartFlight);
    }

    private void OnRacingEndScreenSwitched(bool enabled)
    {
        if (enabled)
        {
            // The end screen picks FinalFinish or Finish only when it opens; closing it raises
            // nothing.
            if (Logic.IsFinalRacing(_model)) _viewModel.AssistantEvent.Invoke(AssistantEvent.FinalFinish);
            else _viewModel.AssistantEvent.Invoke(AssistantEvent.Finish);
        }
    }

    private void OnRacingCountDownStart()
    {
        _viewModel.AssistantEvent.Invoke(AssistantEvent.Start);
    }

    private void OnMainResourcesChanged()
    {
        // Resource changes raise assistant events only while racing.
        if (_model.State == ScenarioState.Racing)
        {
            if (_lowTime != null)
            {
                // Example: with Value 10, time dropping from 10.2 to 9.8 raises LowTime and clears
                // the latch, so later drops below 10 stay silent.
                if (_model.Resources.Time < _lowTime.Value)
                {
                    _viewModel.AssistantEvent.Invoke(AssistantEvent.LowTime);
                    _lowTime = null;
                }
            }

            if (_viewModel.RacingFailAlertsOutruns != null)
            {
                if (_viewModel.IsMovingOnRacing)
                {
                    // For each outrun time, delta is how far it lies ahead of the current time;
                    // e.g. outrun 12.3 with time 12.0 gives 0.3, inside the open window (0, 0.5),
                    // so the alert fires. Several entries in the window each fire, and the same
                    // entry can fire again on later changes while it stays inside the window.
                    for (int i = _viewModel.RacingFailAlertsOutruns.Length - 1; i >= 0; i--)
                    {
                        float delta = _viewModel.RacingFailAlertsOutruns[i] - _model.Resources.Time;
                        if (delta < 0.5f && delta > 0f)
                        {
                            OnVirusAlertTouched();
                        }
                    }
                }
            }
        }
    }

    private void OnCarouselSwitched(bool enabled, bool isInteractible)
    {
        // Only closing the carousel interrupts the assistant; isInteractible is not read.
        if (!enabled)
        {
            _assistant.InterruptAll();
        }
    }

    private void InterruptBySceneFade()
    {
        _assistant.InterruptAll();
    }

    /// <summary>
    /// Subscribed in Init but raises no event.
    /// </summary>
    private void OnOvertipSwitched(MetaObjectType type, bool enabled)
    {
    }

    private void OnCarouselItemDrawed(string item)
    {
        AssistantEvent aEv = AssistantEvent.None;
        // The carousel item string is parsed as an AssistantEvent name, e.g. "ArrivingOnGolgi";
        // any parse failure leaves None, and None (including the string "None") raises nothing.
        try
        {
            aEv = (AssistantEvent)(System.Enum.Parse(typeof(AssistantEvent), item));
        }
        catch { };
        if (aEv != AssistantEvent.None)
        {
            _viewModel.AssistantEvent.Invoke(aEv);
        }
    }

    private void OnVirusAlertTouched()
    {
        // One touch raises two events in this order.
        _viewModel.AssistantEvent.Invoke(AssistantEvent.VirusRingBypass);
        _viewModel.AssistantEvent.Invoke(AssistantEvent.FinalRacingVirusAlert);
    }

    private void OnShopViewSwitched(bool enabled)
    {
        // Shop events are handled only in MetaStrategy.
        if (_model.State != ScenarioState.MetaStrategy) return;

        // In the tutorial with steps left, opening gives ShopHowTo and closing gives
        // BeginRacingToNucleus; a close still goes on to the checks below, so one close can raise
        // several events.
        if (Logic.IsTutorial(_model) && _model.GameplaySteps.Count > 0)
        {
            if (enabled)
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ShopHowTo);
            }
            else
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.BeginRacingToNucleus);
            }
        }

        if (!enabled && Logic.IsMetaGameTutorial(_model))
        {
            _view.PlayEffect(ComplexEffectType.MetaGameGowTo);
        }

        if (!enabled)
        {
            // Closing the shop on the tree's last step raises the nucleus-ready variant instead of
            // the plain ShopClose.
            if (Logic.IsOnLastStep(_model.MetaModel.Tree))
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ShopCloseNucleusReady);
            }
            else
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ShopClose);
            }

        }
    }

    private void OnRootNodeEffectsPlayStart()
    {
        Node node = _model.MetaModel.Tree.RootNode;
        // Arrival hints need remaining gameplay steps; the fog and virus checks are independent,
        // so both can fire for one root.
        if (_model.GameplaySteps.Count > 0)
        {
            // WasWithFog makes a root whose fog has already gone still count as foggy.
            if (node.MetaObject.WithFog || node.MetaObject.WasWithFog)
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnFog);
            }

            if (node.MetaObject.WithVirus)
            {
                _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnVirus);
            }
        }
    }

    private void OnNewRootDrawed()
    {
        if (_model.State == ScenarioState.MetaStrategy)
        {
            // BeginRacing is raised for every new root in MetaStrategy; the per-organelle arrival
            // event follows only in edu mode after at least one finished step, and other types
            // raise nothing more.
            _viewModel.AssistantEvent.Invoke(AssistantEvent.BeginRacing);
            Node node = _model.MetaModel.Tree.RootNode;
            if (_staticData.Config.EduMode && _model.FinishedGameplayStepsCount > 0)
            {
                switch (node.MetaObject.Data.Type)
                {
                    case MetaObjectType.Centrosome:
                        _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnCentrosome);
                        break;
                    case MetaObjectType.Golgi:
                        _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnGolgi);
                        break;
                    case MetaObjectType.Lysosome:
                        _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnLysosome);
                        break;
                    case MetaObjectType.Mitochondrion:
                        _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnMitochondrion);
                        break;
                    case MetaObjectType.Ribosome:
                        _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnRibosome);
                        break;
                    case MetaObjectType.Vesicle:
                        _viewModel.AssistantEvent.Invoke(AssistantEvent.ArrivingOnVesicle);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    private void PictureReady()
    {
        if (_model.State == ScenarioState.MetaStrategy)
        {
            // Introduction is raised before MetagameStart whenever the picture becomes ready in
            // MetaStrategy.
            _viewModel.AssistantEvent.Invoke(AssistantEvent.Introduction);
            _viewModel.AssistantEvent.Invoke(AssistantEvent.MetagameStart);
        }
    }
}
