/*
 * Runs a named complex effect at most once per instance of this view and reports completion
 * through a callback. PlayEffect maps the effect type to a ComplexEffect subclass and creates it
 * on this GameObject in place of any previous one. It then initialises the effect with the shared
 * carousel and cut scene and starts it. When the effect finishes, OnPlayerDone destroys it, hides
 * the carousel and calls the stored callback. A type that has already been played calls its
 * callback at once and shows nothing.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Unity.Components.Scene;
using Unity.Components.Events;
using App.Models;

namespace App.Views
{
    public class ComplexEffectsView : ActiveComponent
    {
        /// <summary>
        /// Types are recorded when started, not when finished, so an effect cut short by disabling
        /// this view still counts as played.
        /// </summary>
        private HashSet<ComplexEffectType> _played = new HashSet<ComplexEffectType>();
        private ComplexEffect _player;
        private System.Action _callback;
        
        [SceneBind("Carousel", true)]
        private CarouselView _carousel;
        [SceneBind]
        private CutSceneView _cutScene;

        protected override void OnInit()
        {
            SceneBindContainer.BindObjects(this);
            _cutScene.Init();
            _carousel.Init();
            // The carousel starts hidden; each effect that needs it enables it.
            _carousel.Disable();
        }

        private void DestroyPlayerIfExist()
        {
            if (_player != null)
            {
                Destroy(_player);
                _player = null;
            }
        }

        public void PlayEffect(ComplexEffectType ce, System.Action callback)
        {
            if (_played.Contains(ce))
            {
                EventHelper.Invoke(callback);
                return;
            }
            // Only one callback is kept, so starting a new effect replaces the one stored for the
            // previous effect.
            _callback = callback;
            DestroyPlayerIfExist();
            if (ce == ComplexEffectType.Intro)
            {
                _player = Scene.Create<IntroComplexEffect>(gameObject);
            }
            else if (ce == ComplexEffectType.RacingHowTo)
            {
                _player = Scene.Create<RacingHowToComplexEffect>(gameObject);
            }
            else if (ce == ComplexEffectType.MetaGameGowTo)
            {
                _player = Scene.Create<MetaGameHowToComplexEffect>(gameObject);
            }
            else if (ce == ComplexEffectType.WinCutScene)
            {
                _player = Scene.Create<WinCutSceneComplexEffect>(gameObject);
            }
            else if (ce == ComplexEffectType.OutroComics)
            {
                _player = Scene.Create<OutroComplexEffect>(gameObject);
            }
            else if (ce == ComplexEffectType.OutroComicsExtremeHard)
            {
                _player = Scene.Create<OutroExtremeComplexEffect>(gameObject);
            }
            else if (ce == ComplexEffectType.DefeatCutScene)
            {
                _player = Scene.Create<DefeatCutSceneComplexEffect>(gameObject);
            } 
            else if (ce == ComplexEffectType.ShootingHowTo)
            {
                _player = Scene.Create<ShootingHowToComplexEffect>(gameObject);
            } 
            else if (ce == ComplexEffectType.RacingControlHowTo)
            {
                _player = Scene.Create<RacingControlHowToComplexEffect>(gameObject);
            }
            _played.Add(ce);
            _player.Init(_carousel, _cutScene);
            _player.Play(OnPlayerDone);
        }

        /// <summary>
        /// The flag is ignored: completion and interruption end the same way.
        /// </summary>
        private void OnPlayerDone(bool interrupted)
        {
            DestroyPlayerIfExist();
            _carousel.Disable();
            EventHelper.Invoke(_callback);
        }

        /// <summary>
        /// Unlike OnPlayerDone, this tears down without calling the stored callback.
        /// </summary>
        protected override void OnACDisabled()
        {
            DestroyPlayerIfExist();
            _carousel.Disable();
        }
    }
}
