/*
 * Presents a star rating: up to five star images revealed one after another, each with its own
 * animation, followed by a score counter and a randomly chosen localized message. ShowStars is a
 * coroutine the caller must run. It records the index of the last star it revealed, and
 * PlayParticles reads that index to place a particle burst and pick a sound. HideStars clears the
 * counter, message and stars, and the survey button is toggled separately.
 */
using System.Collections;
using Localization;
using Unity.Components.SoundsManager;
using Unity.Components.SoundsManager.Tools;
using UnityEngine;
using UnityEngine.UI;

namespace App.Views
{
    public class AnimatedStarsView : ActiveComponent
    {
        public float TimeOffset;

        /// <summary>
        /// Filled in OnInit from the five bound images in order, so index i holds star i+1.
        /// </summary>
        private Image[] _stars = new Image[5];
        
        [SceneBind("Stars/NoStarsImage")]
        private Image  _noStars;
        [SceneBind("Stars/StarsImage1")]
        private Image  _stars1;
        [SceneBind("Stars/StarsImage2")]
        private Image  _stars2;
        [SceneBind("Stars/StarsImage3")]
        private Image  _stars3;
        [SceneBind("Stars/StarsImage4")]
        private Image  _stars4;
        [SceneBind("Stars/StarsImage5")]
        private Image  _stars5;
        [SceneBind("Stars/GoodJobText")]
        private Text   _goodJobText;
        [SceneBind("Stars/CounterText")]
        private Text   _counterText;
        [SceneBind("Stars/SurveyButtonFolder")]
        private Transform  _feedbackButton;
        [SceneBind("Stars")]
        private Animator  _mainAnim;
        [SceneBind("Stars/Particles")]
        private ParticleSystem _particles;
        
        /// <summary>
        /// Written by ShowStars and read by PlayParticles; stays 0 until a star has been revealed.
        /// </summary>
        private int _currentStarIndex;
        private IAudioSourceController _sound;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
            
            _stars[0] = _stars1;
            _stars[1] = _stars2;
            _stars[2] = _stars3;
            _stars[3] = _stars4;
            _stars[4] = _stars5;
        }

        public void HideButtons()
        {
            if (_feedbackButton != null)
            {
                _feedbackButton.gameObject.SetActive(false);
            }
        }

        public IEnumerator ShowStars(int starsCount)
        {
            yield return new WaitForSeconds(TimeOffset);
            // Counts below 0 or above 5 are clamped, e.g. 7 shows all five stars and -1 shows
            // none.
            var fixedStarsCount = Mathf.Clamp(starsCount, 0, 5);
            _noStars.enabled = true;
            for (var i = 0; i < _stars.Length; i++)
            {
                var star = _stars[i];
                {
                    star.enabled = i < fixedStarsCount;
                    if (star.enabled)
                    {
                        _currentStarIndex = i;
                        // Each shown star waits until the Animator finishes the state named after
                        // that star's GameObject, so stars appear strictly in sequence.
                        yield return StartCoroutine(_mainAnim.WaitForAnimation(star.name));
                    }
                }
            }
            // Score and total shots are padded to two digits, e.g. 7 of 20 gives 07/20.
            _counterText.text = string.Format("{0:00}/{1:00}", _model.ScoreValue, _staticData.Settings.TotalShots);
            var starText = _staticData.GetRandomStarText(fixedStarsCount);
            var text = string.Empty;
            _staticData.TryGetText(starText, out text);
            _goodJobText.text = text;
            _counterText.enabled = true;
            _goodJobText.enabled = true;
        }

        public void PlayParticles()
        {
            if (_sound != null)
            {
                // Stopping the previous sound keeps bursts that follow each other quickly from
                // overlapping.
                _sound.Stop();
            }
            // Clamping keeps the index inside the sound table when it has fewer entries than
            // stars, e.g. star index 4 with three sounds plays the third.
            var starIndex = Mathf.Clamp(_currentStarIndex, 0, SoundConfig.Stars.Length - 1);
            _sound = Sound.PlayUI(SoundConfig.Stars[starIndex]);
            _particles.Stop();
            _particles.Clear();
            // The burst is reset and moved onto the star revealed last before it plays again.
            _particles.transform.position = _stars[_currentStarIndex].transform.position;
            _particles.Play();
        }

        public void HideStars()
        {
            _counterText.enabled = false;
            _goodJobText.enabled = false;
            _noStars.enabled = false;
            for (var i = 0; i < _stars.Length; i++)
            {
                _stars[i].enabled = false;
            }
        }

        public void ShowSurveyButton()
        {
            _feedbackButton.gameObject.SetActiveRecursively(true);
        }
    }
}
