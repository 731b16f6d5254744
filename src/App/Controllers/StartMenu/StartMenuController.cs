/*
 * Drives the start menu state. On enable it loads intro assets, may show a message in VR mode and
 * starts the intro sound. After a restart that followed a won game, PictureReady plays an outro
 * comic (a separate one for Hard or Extreme), then fades out, pauses, fades back in and plays the
 * intro; otherwise it goes straight to the intro. When the intro finishes, ambient sound resumes
 * and the difficulty screen appears. Choosing a complexity plays a click, applies it to the model
 * and finishes the state.
 */
using System.Collections;
using App.Data;
using App.Models;
using App.Views;
using App.Views.StartMenu;
using Unity.Components.Logs;
using Unity.Components.Scene;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace App.Controllers.StartMenu
{
	public class StartMenuController : StateController
	{
		[SceneBind("DifficultyScreen", logException: true)]
		private StartMenuView _startMenuView;

        [SceneBind("ImportantMessage", logException: true)]
        private Text _message;

		private IAudioSourceController _ambient;

		protected override void OnInit() {
			SceneBindContainer.BindObjects(this);

			_startMenuView.Init();
			_startMenuView.Disable();

			_viewModel.PictureReady.AddListener(OnPictureReady);
			_startMenuView.Selected.AddListener(OnComplexitySelected);
		}

		private void OnPictureReady() {
			if (!IsEnabled)
				return;

			if (Logic.IsRestarted(_model)) {
				// LastItem may return null; a restart with no result or with a lost game goes
				// straight to the intro.
				GameResults results = _model.InstanceModel.Results.LastItem();
				if (results != null && results.IsWin)
				{
					if (results.Complexity == Complexity.Extreme || results.Complexity == Complexity.Hard)
						_view.PlayEffect(ComplexEffectType.OutroComicsExtremeHard, OnResultsCarouselDone);
					else
						_view.PlayEffect(ComplexEffectType.OutroComics, OnResultsCarouselDone);
				}
				else
					PlayIntroAndStart();
			} else {
				PlayIntroAndStart();
			}
		}

		private void OnResultsCarouselDone() {
			StartCoroutine(OnResultsCarouselDoneInner());
		}

		private IEnumerator OnResultsCarouselDoneInner() {
			yield return StartCoroutine(_view.PlayFadeOut(_staticData.Config.FadeLength));

			yield return new WaitForSeconds(_staticData.Settings.PauseBeforeRestart);

			yield return StartCoroutine(_view.PlayFadeIn(_staticData.Config.FadeLength));

			_view.RemoveFades();

			PlayIntroAndStart();
		}

		private void PlayIntroAndStart() {
			StartCoroutine(PlayIntroAndStartIE());
		}

        private IEnumerator PlayIntroAndStartIE()
        {
            if (_message != null && _message.enabled)
            {
                // The message stays up for up to five seconds of accumulated frame time, or until
                // any key is pressed. It then fades its alpha over 0.5 seconds and is disabled.
                for (float i = 0; i < 5; i += Time.deltaTime)
                {
                    if (Input.anyKey)
                        break;
                    yield return new WaitForEndOfFrame();
                }

                _message.CrossFadeAlpha(0, 0.5f, false);
                yield return new WaitForSeconds(0.5f);
                _message.enabled = false;
            }

            SoundProxy.StopIntro();
            _view.PlayEffect(ComplexEffectType.Intro, OnIntroDone);
        }

		private void OnIntroDone() {
			SoundProxy.StartOrResumeAmbient();
			_startMenuView.Enable();
		}

		protected override void OnACEnabled() {
			CutSceneView.LoadAdditionalAssetsForIntro();

			// Shown only in VR mode, only on a first run rather than a restart, and only when the
			// message exists.
			if (OVRSwitcher.IsVRModeEnabled() && !Logic.IsRestarted(_model) && _message != null)
				_message.enabled = true;

			SoundProxy.StartIntro();
			base.OnACEnabled();
		}

		protected override void OnACDisabled() {
			SoundProxy.StopIntro();
			_startMenuView.Disable();
		}


		public void OnComplexitySelected(Complexity c) {
			// The listener is registered only in OnInit and is removed here at the first
			// selection.
			_startMenuView.Selected.RemoveListener(OnComplexitySelected);
			Sound.PlayUI(SoundConfig.Click);
			Logic.SelectComplexity(_model, _staticData, c);
			FireStateDone();
		}

	}
}
