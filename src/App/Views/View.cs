/*
 * Top-level view for the headset camera rig. On init it turns on the configured root objects and
 * binds cameras, screen effects, canvases and subviews. It also subscribes to feedback and
 * item-added events. Feedback flashes a colored tint on the main and both eye cameras unless a
 * fade is showing, and critical-resource mode holds red on them. Fades are put on the right, main
 * and left cameras, and only the left one is awaited and checked by IsFaded. Update maps debug
 * keys that toggle canvases, the helmet and racing objects.
 */
using System.Collections;
using App.Models;
using Localization;
using Unity.Components;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using Unity.Utils;
using UnityEngine;
using UnityEngine.UI;
using Log = Unity.Components.Logs.Log;
using Fade = Unity.Utils.Fade;

namespace App.Views
{
    public class View : ActiveComponent
    {
        public MeshRenderer[] FirstBlackScreenObjects;
        public GameObject[] ViewRoots;
        public GameObject Sound3DPrototype;

        [SceneBind("CenterEyeAnchor")] private Camera _cameraMain;
        [SceneBind("LeftEyeAnchor")] private Camera _cameraL;
        [SceneBind("RightEyeAnchor")] private Camera _cameraR;
        /// <summary>
        /// Filled in OnInit after binding, in main, left, right order.
        /// </summary>
        private Camera[] _camera;
        [SceneBind("CenterEyeAnchor", true)] private ScreenEffect _screenEffectMain;
        [SceneBind("LeftEyeAnchor", true)] private ScreenEffect _screenEffectL;
        [SceneBind("RightEyeAnchor", true)] private ScreenEffect _screenEffectR;
        /// <summary>
        /// Filled in main, right, left order; every effect call goes to all three.
        /// </summary>
        private ScreenEffect[] _screenEffect;
        [SceneBind("HelmetGeo")] private MeshRenderer _helmet;
        [SceneBind("CameraUI")] private Canvas _cameraCanvas;
        [SceneBind("HelmetUI")] private Canvas _helmetCanvas;
        [SceneBind("ScreenUI")] private Canvas _screenCanvas;
        [SceneBind] private ComplexEffectsView _ceView;

        [SceneBind] private ResourcesView _resourcesView;

        private Fade _fr, _fm, _fl;

        protected override void OnInit()
        {
            // Null entries in ViewRoots are skipped, and the roots are turned on before binding
            // runs.
            if ( ViewRoots != null )
                foreach (var root in ViewRoots)
                {
                    if (root != null)
                        root.SetActive(true);
                }
            SceneBindContainer.BindObjects(this);
            Sound.Set3DPrototype(Sound3DPrototype);
            _resourcesView.Init();
            _ceView.Init();
            _cameraCanvas.enabled = true;
            _helmetCanvas.enabled = true;
            _viewModel.FeedbackRequest.AddListener(OnFeedbackRequest);
            _model.ItemAddedEvent.AddListener(OnItemAdded);

            _screenEffect = new[] { _screenEffectMain, _screenEffectR, _screenEffectL };
            _camera = new[] {_cameraMain, _cameraL, _cameraR};
        }

        void Update()
        {
            // F5 flips each canvas on its own, so canvases that start out of step stay out of
            // step.
            if (Input.GetKeyDown(KeyCode.F5))
            {
                if (_cameraCanvas != null)
                    _cameraCanvas.enabled = !_cameraCanvas.enabled;
                if (_screenCanvas != null)
                    _screenCanvas.enabled = !_screenCanvas.enabled;
                if (_helmetCanvas != null)
                {
                    _helmetCanvas.enabled = !_helmetCanvas.enabled;
                    Log.Debug("ui switch: {0}", _helmetCanvas.enabled);
                }
            }
            if (Input.GetKeyDown(KeyCode.F6))
            {
                if(_helmet != null)
                {
                    _helmet.enabled = !_helmet.enabled;
                    Log.Debug("helmet switch: {0}", _helmet.enabled);
                }
            }

            // F7 works only in debug builds and looks up the objects by name on each press.
            if (Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F7))
            {
                var ro = GameObject.Find("__racing_objects__");
                if (ro != null)
                    ro.SetActive(!ro.activeInHierarchy);
                var pipe = GameObject.Find("__pipe__");
                if (pipe != null)
                {
                    foreach (var r in pipe.GetComponentsInChildren<MeshRenderer>())
                    {
                        // Each pipe renderer flips on its own and writes one log line.
                        r.enabled = !r.enabled;
                        Log.Debug("pipe switch: {0}", r.enabled);
                    }
                }
            }
        }

        public void SwitchCriticalResourceView(bool isCritical)
        {
            if (isCritical)
            {
                foreach (var se in _screenEffect)
                {
                    // The red is held until SwitchCriticalResourceView(false) calls RemoveFix.
                    se.ShowAndFix(Color.red);
                }
            }
            else
            {
                foreach (var se in _screenEffect)
                {
                    se.RemoveFix();
                }
            }
        }

        public void AppearHiddenObjects()
        {
            // Runs once: the array is set to null afterwards, so later calls do nothing.
            if (FirstBlackScreenObjects != null && FirstBlackScreenObjects.Length > 0)
            {
                foreach (var o in FirstBlackScreenObjects)
                {
                    o.enabled = true;
                }
                FirstBlackScreenObjects = null;
                if(_screenCanvas != null)
                    _screenCanvas.enabled = true;
            }
        }

        public void PlayEffect(ComplexEffectType ce)
        {
            PlayEffect(ce, null);
        }

        public void PlayEffect(ComplexEffectType ce, System.Action callback)
        {
            _ceView.PlayEffect(ce, callback);
        }

        private void OnItemAdded(Item item)
        {
            // Adding an item gives the same green flash as positive feedback.
            OnFeedbackRequest(ScreenFeedback.Positive);
        }

        private void OnFeedbackRequest(ScreenFeedback feedback)
        {
            // No flash while faded; IsFaded looks only at the left camera's fade and is false
            // before any fade has run.
            if(!IsFaded())
            {
                // Feedback other than Positive or Negative flashes white.
                var color = Color.white;
                switch (feedback)
                {
                    case ScreenFeedback.Positive:
                        color = Color.green;
                        break;

                    case ScreenFeedback.Negative:
                        color = Color.red;
                        break;
                }

                foreach (var se in _screenEffect)
                {
                    // All three flashes run together for 1.5 s each.
                    StartCoroutine(se.Play(1.5f, color));
                }
            }
        }

        public bool IsFaded()
        {
            if (_fl != null)
                return _fl.IsFaded();
            return false;
        }

        public IEnumerator PlayFadeOut(float length)
        {
            yield return StartCoroutine(PlayFade(length, false));
        }
        public IEnumerator PlayFadeIn(float length)
        {
            yield return StartCoroutine(PlayFade(length, true));
        }

        private IEnumerator PlayFade(float length, bool fadeIn)
        {
            if (_cameraR != null)
            {
                // GetOrCreate reuses a Fade already on the camera, so repeated fades do not pile
                // up components.
                _fr = Scene.GetOrCreate<Fade>(_cameraR.gameObject);
                StartCoroutine(_fr.PlayFade(length, fadeIn));
            }
            if (_cameraMain != null)
            {
                _fm = Scene.GetOrCreate<Fade>(_cameraMain.gameObject);
                StartCoroutine(_fm.PlayFade(length, fadeIn));
            }
            if (_cameraL != null)
            {
                _fl = Scene.GetOrCreate<Fade>(_cameraL.gameObject);
                StartCoroutine(_fl.PlayFade(length, fadeIn));
                // Only the left fade is awaited; without a left camera the coroutine ends at once
                // while the other fades keep running.
                yield return StartCoroutine(_fl.WaitForFade());
            }
        }

        /// <summary>
        /// Unity's overloaded null check treats destroyed components as null, so once destruction
        /// completes IsFaded is false and the next fade adds new Fade components.
        /// </summary>
        public void RemoveFades()
        {
            if (_fr != null)
                Destroy(_fr);

            if (_fm != null)
                Destroy(_fm);

            if (_fl != null)
                Destroy(_fl);
        }
    }
}
