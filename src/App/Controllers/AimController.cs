/*
 * Shows and hides an on-screen aim and toggles the bound AimWatcher, depending on whether a
 * gamepad is connected or VR mode is on. OnInit binds scene objects and starts with the aim off.
 * It then calls OnVRModeChanged, which recomputes IsAimPresented and either subscribes to the view
 * model's game-phase events and turns the aim on, or unsubscribes and turns it off. While
 * subscribed, each phase handler goes through Switch, which picks Enable or Disable; those show or
 * hide the view and then call the base component.
 */
using App.Views;
using Unity.Components.Scene;
using UnityEngine;

namespace App.Controllers
{
    public class AimController : ActiveComponent
    {
#pragma warning disable 0649
        [SceneBind(true)] private AimView _view;
        [SceneBind] private AimWatcher _aim;
#pragma warning restore 0649

        private float _mouseCheckFreq = 2f;
        private int _minMoveFrames = 20;

        private bool _beforePauseMenu;
        /// <summary>
        /// Guards Subscribe and UnSubscribe so repeated VR mode changes never add a listener twice
        /// or remove listeners that were never added.
        /// </summary>
        private bool _subscribed;
        private Vector3 _mousePos;
        private float _mouseCheckTime;
        private int _moveFrame;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);

            _view.Init();

            // This first value is provisional: OnVRModeChanged, at the end of OnInit, recomputes
            // it from IsVRModeEnabled instead of IsOVR.
            _viewModel.IsAimPresented = InputController.IsGamepad() || OVRSwitcher.IsOVR();
            Switch(false);
            OnAimViewSwitched(false);
            if (_viewModel.IsAimPresented)
            {
                Subscribe();
            }

            _viewModel.AimViewSwitched.AddListener(OnAimViewSwitched);
            _viewModel.VRModeChanged.AddListener(OnVRModeChanged);

            // Runs the mode check once at startup, so the aim state matches the current input and
            // VR mode without waiting for a VRModeChanged event.
            OnVRModeChanged();
        }

        private void OnVRModeChanged()
        {
            _viewModel.IsAimPresented = InputController.IsGamepad() || OVRSwitcher.IsVRModeEnabled();
            if (_viewModel.IsAimPresented)
            {
                Subscribe();
                Switch(true);
                OnAimViewSwitched(true);
            }
            else
            {
                UnSubscribe();
                Switch(false);
                OnAimViewSwitched(false);
            }
        }

        private void UnSubscribe()
        {
            if (!_subscribed)
            {
                return;
            }

            _subscribed = false;
            _viewModel.NewRootDrawed.RemoveListener(OnNewRootDrawed);
            _viewModel.CarouselSwitched.RemoveListener(OnCarouselSwitched);

            _viewModel.SceneFadeStarted.RemoveListener(OnSceneFadeStarted);
            _viewModel.EndScreenWindowSwitched.RemoveListener(OnEndScreenWindowSwitched);
            _viewModel.FlightToNewNodeStarted.RemoveListener(OnFlightToNewNodeStarted);
            _viewModel.StartMenuWindowSwitched.RemoveListener(OnStartMenuWindowSwitched);
            _viewModel.PauseMenuSwitched.RemoveListener(OnPauseMenuSwitched);
        }

        private void Subscribe()
        {
            if (_subscribed)
            {
                return;
            }

            _subscribed = true;
            _viewModel.NewRootDrawed.AddListener(OnNewRootDrawed);
            _viewModel.CarouselSwitched.AddListener(OnCarouselSwitched);

            _viewModel.SceneFadeStarted.AddListener(OnSceneFadeStarted);
            _viewModel.EndScreenWindowSwitched.AddListener(OnEndScreenWindowSwitched);
            _viewModel.FlightToNewNodeStarted.AddListener(OnFlightToNewNodeStarted);
            _viewModel.StartMenuWindowSwitched.AddListener(OnStartMenuWindowSwitched);
            _viewModel.PauseMenuSwitched.AddListener(OnPauseMenuSwitched);
        }

        /// <summary>
        /// Enables with immediate set to true, unlike Switch, which always passes false to ShowAim.
        /// </summary>
        private void OnShootingModeSwitched(bool enabled)
        {
            if (enabled)
            {
                Enable(true);
            }
            else
            {
                Disable();
            }
        }

        private void OnPauseMenuSwitched(bool enabled)
        {
            if (enabled)
            {
                // Remembered so that closing the menu restores the pre-pause state; opening the
                // menu twice without closing it overwrites this with true.
                _beforePauseMenu = IsEnabled;
                // Disabling first hides the aim and interrupts any TriggeredTarget before showing
                // it again, so the pause menu gets a freshly shown aim.
                Switch(false);
                Switch(enabled);
            }
            else
            {
                Switch(_beforePauseMenu);
            }
        }

        private void OnEndScreenWindowSwitched(bool enabled)
        {
            // Only opening the window forces the aim on; closing it leaves the current state
            // unchanged.
            if (enabled)
            {
                Switch(enabled);
            }
        }

        private void OnStartMenuWindowSwitched(bool enabled)
        {
            if (enabled)
            {
                Switch(enabled);
            }
        }

        private void OnFlightToNewNodeStarted()
        {
            Switch(false);
        }

        private void OnSceneFadeStarted()
        {
            Switch(false);
        }

        private void OnCarouselSwitched(bool enabled, bool isInteractible)
        {
            // Switching a non-interactible carousel leaves the aim as it is.
            if (!isInteractible)
            {
                return;
            }

            Switch(enabled);
        }

        private void OnNewRootDrawed()
        {
            Switch(true);
        }

        private void OnAimViewSwitched(bool enabled)
        {
            if (_aim != null)
            {
                _aim.enabled = enabled;
            }
        }

        public override void Disable()
        {
            if (_view != null)
            {
                _view.HideAim();
            }

            // Any in-progress target trigger is interrupted on every disable, even when the view
            // is absent.
            TriggeredTarget.TryToInterrupt();

            base.Disable();
        }

        public void Enable(bool immediate)
        {
            if (_view != null)
            {
                _view.ShowAim(immediate);
            }

            base.Enable();
        }

        public void Switch(bool enabled)
        {
            if (enabled)
            {
                Enable(false);
            }
            else
            {
                Disable();
            }
        }
    }
}
