/*
 * Pauses racing while the racing how-to carousel plays. After its first full pass it hides the
 * carousel, resumes racing and reports completion with true.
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
    public class RacingHowToComplexEffect : ComplexEffect
    {
        public override void Play(System.Action<bool> callback)
        {
            base.Play(callback);
            _carousel.Enable();
            _carousel.Play(CarouselType.RacingHowTo);
            _viewModel.RacingPauseRequest.Invoke(true);
        }

        protected override void OnCarouselCycleDone()
        {
            _carousel.Disable();
            _viewModel.RacingPauseRequest.Invoke(false);
            EventHelper.Invoke(_callback, true);
        }
    }
}
