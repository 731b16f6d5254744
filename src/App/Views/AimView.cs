/*
 * Shows and hides a crosshair image with an alpha fade and drives a radial progress fill from the
 * shared view model. ShowAim and HideAim set the _active and _interrupted flags before starting
 * FadeAndSwitch. A fade still running from ShowAim stops as soon as HideAim is called, and HideAim
 * itself switches off at once. Progress changes from the view model reach UpdateTargetProgress,
 * which ignores them while the aim is inactive. After each completed switch the view model's
 * AimViewSwitched event reports the new state.
 */
using UnityEngine.UI;
using System.Collections;
using UnityEngine;
using App.Models;

namespace App.Views
{
    public class AimView : BasicView
    {
        [SceneBind("CameraUI/Aim")]
        private Image _aim;

        [SceneBind("CameraUI/RadialProgress")]
        private Image _radialProgress;

        private bool _active;

        /// <summary>
        /// Set by HideAim so that a fade still running from ShowAim exits before its final switch;
        /// ShowAim clears it.
        /// </summary>
        private bool _interrupted;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
            ActiveComponent._viewModel.ProgressChanged.AddListener(OnDataUpdated);
        }
        
        public void HideAim()
        {
            _interrupted = true;
            _active = false;
            StartCoroutine(FadeAndSwitch(false, true));
            _radialProgress.enabled = false;
        }
        
        public void ShowAim()
        {
            ShowAim(false);
        }

        public void ShowAim(bool immediate)
        {
            _interrupted = false;
            _active = true;
            StartCoroutine(FadeAndSwitch(true, immediate));
        }
        
        private IEnumerator FadeAndSwitch(bool enable, bool immediate)
        {
            if (_aim == null)
            {
                yield break;
            }
            
            if (!immediate)
            {
                var startColor = _aim.color;
                var targetColor = _aim.color;

                if (enable)
                {
                    startColor.a = 0; 
                    targetColor.a = 1;
                }
                else
                {
                    startColor.a = 1; 
                    targetColor.a = 0;
                }

                _aim.color = startColor;
                _aim.gameObject.SetActive(true);
                _aim.enabled = true;
                
                // Alpha moves by at most the unscaled frame time per step, so a full fade from 0
                // to 1 takes about one second of real time even when time scale is zero;
                // MoveTowards lands exactly on the target, so the inequality ends the loop.
                while (_aim.color.a != targetColor.a)
                {
                    if (_interrupted)
                    {
                        yield break;
                    }
                    
                    var color = _aim.color;
                    color.a = Mathf.MoveTowards(color.a, targetColor.a, Time.unscaledDeltaTime);
                    _aim.color = color;
                    yield return new WaitForEndOfFrame(); 
                }
            }

            _aim.enabled = enable;
            _aim.gameObject.SetActive(enable);
            
            // Only completed fades and immediate switches reach this point; an interrupted fade
            // returns earlier and raises nothing.
            ActiveComponent._viewModel.AimViewSwitched.Invoke(enable);
        }

        public void UpdateTargetProgress(float value)
        {
            UpdateTargetProgress(value > 0, value);
        }

        private void OnDataUpdated()
        {
            UpdateTargetProgress(ActiveComponent._viewModel.Progress > 0, ActiveComponent._viewModel.Progress);
        }

        public void UpdateTargetProgress(
            bool enabled,
            float value
        ) {
            // While hidden, updates are dropped, so the radial image HideAim switched off stays
            // off.
            if (!_active) {
                return;
            }
            
            // Values outside 0..1 are clamped, e.g. 1.4 fills fully; the one-argument overload
            // derives enabled from value > 0, so 0 or a negative value hides the ring.
            var progress = Mathf.Clamp01(value);
            _radialProgress.enabled = enabled;
            _radialProgress.fillAmount = progress;
        }
    }
}
