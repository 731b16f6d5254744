/*
 * Plays the start carousel, then the intro carousel. Once the intro carousel is interrupted by its
 * start button, it hides the carousel, signals the flight start and passes the completion callback
 * to the intro cut scene. Restarted sessions and debug builds skip the start carousel and go
 * straight to the intro one.
 */
using App.Data;
using App.Models;
using UnityEngine;

using Unity.Components.Scene;
using Unity.Components.Events;
using Unity.Components.SoundsManager;
using App.Controllers;


namespace App.Views
{
    public class IntroComplexEffect : ComplexEffect
    {
        public override void Play(System.Action<bool> callback)
        {
            base.Play(callback);
            _carousel.Enable();
            if (Logic.IsRestarted(_model) || Debug.isDebugBuild)
            {
                OnCarouselCycleDone();
                return;
            }
            _carousel.Play(CarouselType.Start);
        }

        protected override void OnCarouselCycleDone()
        {
            // Unsubscribing first keeps the intro carousel's own end-of-pass events from
            // restarting it.
            _carousel.OnCycleDone.RemoveListener(OnCarouselCycleDone);
            _carousel.Play(CarouselType.Intro);
        }

        protected override void OnCarouselDone()
        {
            _carousel.OnInterrupted.RemoveListener(OnCarouselDone);
            _carousel.Disable();
            _viewModel.StartFlight.Invoke();
            _cutScene.Play(CutScene.Intro, _callback);
        }
    }
}
